/*
 * Carries a static document's text as one string field. It is written after the base members and
 * read back before the base's own Deserialise.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.StaticDataAPI.Core
{
	public class GetStaticDocumentResponse : SelnoRelResponse
	{		
		
		public String DocumentText;

	public GetStaticDocumentResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.StaticDataAPI.Core.GetStaticDocumentResponse";
		json["DocumentText"] = DocumentText;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    DocumentText = json.GetValueOrDefault<String>("DocumentText");
		base.Deserialise(json);
	}	
}}
