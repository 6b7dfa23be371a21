/*
 * Asks for a static document by name. The name is the only field and goes to and from the
 * dictionary under the key "DocumentName".
 */
using System;
using System.Collections.Generic;

namespace EvneDor.StaticDataAPI.Core
{
	public class GetStaticDocumentRequest : SelnoRelRequest
	{
		public String DocumentName;

	public GetStaticDocumentRequest()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.StaticDataAPI.Core.GetStaticDocumentRequest";
		json["DocumentName"] = DocumentName;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    DocumentName = json.GetValueOrDefault<String>("DocumentName");
		base.Deserialise(json);
	}	
}}
