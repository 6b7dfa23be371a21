/*
 * A request with no fields, meant to clear scheduled notifications. Its dictionary form holds only
 * the base members plus this class name, which overwrites any name the base wrote.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.PushNotifications.Scheduled
{
	public class ClearScheduledNotifications : SelnoRelRequest
	{			
	public ClearScheduledNotifications()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.PushNotifications.Scheduled.ClearScheduledNotifications";
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    		base.Deserialise(json);
	}	
}}
