/*
 * Signs in with a single identifier and a flag for its first use, and serialises both after the
 * base members.
 */
using System;
using System.Collections.Generic;


namespace EvneDor.Session.Simple
{
	public class SimpleSignIn : SelnoRelRequest
	{
		
		public String Identifier;

		public Boolean IsFirstUseOfIdentifier;
		
	public SimpleSignIn(String Identifier)
	{
		this.Identifier = Identifier;
		// The constructor starts the flag at false. Callers can set the public field before
		// sending, and Deserialise overwrites it with the stored value.
		IsFirstUseOfIdentifier = false;
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Session.Simple.SimpleSignIn";
		json["Identifier"] = Identifier;
		json["IsFirstUseOfIdentifier"] = IsFirstUseOfIdentifier;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    Identifier = json.GetValueOrDefault<String>("Identifier");
        IsFirstUseOfIdentifier = json.GetValueOrDefault<Boolean>("IsFirstUseOfIdentifier");
		base.Deserialise(json);
	}	
}}
