/*
 * Returns localised text as two string arrays, names and values, copied to and from a dictionary
 * in the same way as the request type.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Localisation.Core
{
	public class GetLocalisedStringsResponse : SelnoRelResponse
	{		
		
		public String[] StringNames;

	
		public String[] Values;

	public GetLocalisedStringsResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Localisation.Core.GetLocalisedStringsResponse";
		json["StringNames"] = StringNames;
		json["Values"] = Values;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    StringNames = EvneDorTools.ConvertArray<System.String>(json.GetValueOrDefault<List<Object>>("StringNames").SafelyToArray());
        // Each array is converted on its own from its own key, through SafelyToArray and then
        // ConvertArray.
        Values = EvneDorTools.ConvertArray<System.String>(json.GetValueOrDefault<List<Object>>("Values").SafelyToArray());
		base.Deserialise(json);
	}	
}}
