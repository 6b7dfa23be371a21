/*
 * Sign-in reply built on the session base type. It adds a new identifier and writes the inherited
 * SessionId and SessionHandler itself.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Session.Simple
{
	public class SimpleSignInResponse : SelnoRelSession
	{
		public String NewIdentifier;
	public SimpleSignInResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Session.Simple.SimpleSignInResponse";
		json["NewIdentifier"] = NewIdentifier;
		json["SessionId"] = SessionId;
		json["SessionHandler"] = SessionHandler;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    NewIdentifier = json.GetValueOrDefault<String>("NewIdentifier");
        SessionId = json.GetValueOrDefault<String>("SessionId");
        SessionHandler = json.GetValueOrDefault<String>("SessionHandler");
		// The session fields are read here before base.Deserialise runs, so anything the base does
		// with the same keys happens afterwards.
		base.Deserialise(json);
	}	
}}
