/*
 * A sign-out request with no fields. Its dictionary form is only the base members plus this class
 * name.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Session.Simple
{
	public class SimpleSignOut : SelnoRelRequest
	{			
	public SimpleSignOut()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Session.Simple.SimpleSignOut";
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    		base.Deserialise(json);
	}	
}}
