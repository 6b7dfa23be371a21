/*
 * Requests localised text. A list of string names and a language code are written into the
 * dictionary after the base members, and are read back before the base's own Deserialise runs,
 * with the names taken from a list-valued entry.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Localisation.Core
{
	public class GetLocalisedStrings : SelnoRelRequest
	{		
		
		public String[] StringNames;

	
		public String LanguageCode;

	public GetLocalisedStrings()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Localisation.Core.GetLocalisedStrings";
		json["StringNames"] = StringNames;
		json["LanguageCode"] = LanguageCode;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    StringNames = EvneDorTools.ConvertArray<System.String>(json.GetValueOrDefault<List<Object>>("StringNames").SafelyToArray());
        LanguageCode = json.GetValueOrDefault<String>("LanguageCode");
		base.Deserialise(json);
	}	
}}
