/*
 * Error type for a username clash. It carries only the inherited message field, which it writes
 * after the base members and reads before the base's Deserialise runs.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.NonSocialNetwork.SignIn
{
	public class UserNameAlreadyExists : SelnoRelError
	{			
	public UserNameAlreadyExists()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.NonSocialNetwork.SignIn.UserNameAlreadyExists";
		json["message"] = message;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    message = json.GetValueOrDefault<String>("message");
		base.Deserialise(json);
	}	
}}
