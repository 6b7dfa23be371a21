/*
 * Sends the user's locale, a time-zone offset and a language code, using the same dictionary
 * serialisation as the other requests.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Localisation.Core
{
	public class RegisterUserLocale : SelnoRelRequest
	{		
		
		public Int64 TimeZoneOffset;

	
		public String LanguageCode;

	public RegisterUserLocale()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Localisation.Core.RegisterUserLocale";
		json["TimeZoneOffset"] = TimeZoneOffset;
		json["LanguageCode"] = LanguageCode;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    // The offset is kept as Int64, so it needs no narrowing cast.
	    TimeZoneOffset = json.GetValueOrDefault<Int64>("TimeZoneOffset");
        LanguageCode = json.GetValueOrDefault<String>("LanguageCode");
		base.Deserialise(json);
	}	
}}
