/*
 * Reply to a non-social sign-in that has no fields of its own. Serialising only sets the class
 * name after the base members, and deserialising just passes on to the base.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.NonSocialNetwork.SignIn
{
	public class ConnectNonSocialResponse : SelnoRelResponse
	{			
	public ConnectNonSocialResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.NonSocialNetwork.SignIn.ConnectNonSocialResponse";
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    		base.Deserialise(json);
	}	
}}
