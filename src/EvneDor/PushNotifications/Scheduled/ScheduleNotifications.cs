/*
 * Defines one scheduled notification, a message with a time in milliseconds, and the request that
 * sends an array of them. The request writes the array as it is and rebuilds it on read through
 * EvneDorTools.ConvertArray, making one ScheduledNotification from each list element.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.PushNotifications.Scheduled
{
	public class ScheduledNotification : SelnoRelObject
	{		
		
		public String MessageToSend;

	
		/// <summary>
		/// Kept as Int64, so values beyond the Int32 range go through serialisation without
		/// narrowing.
		/// </summary>
		public Int64 TimeInMilliseconds;

	public ScheduledNotification()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.PushNotifications.Scheduled.ScheduledNotification";
		json["MessageToSend"] = MessageToSend;
		json["TimeInMilliseconds"] = TimeInMilliseconds;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    MessageToSend = json.GetValueOrDefault<String>("MessageToSend");
        TimeInMilliseconds = json.GetValueOrDefault<Int64>("TimeInMilliseconds");
		base.Deserialise(json);
	}	
}

	public class ScheduleNotifications : SelnoRelRequest
	{		
		
		public ScheduledNotification[] ScheduledNotifications;

	public ScheduleNotifications()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.PushNotifications.Scheduled.ScheduleNotifications";
		json["ScheduledNotifications"] = ScheduledNotifications;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    // SafelyToArray first turns the list under this key into an array, and then each element
	    // is converted into a ScheduledNotification.
	    ScheduledNotifications = EvneDorTools.ConvertArray<EvneDor.PushNotifications.Scheduled.ScheduledNotification>(json.GetValueOrDefault<List<Object>>("ScheduledNotifications").SafelyToArray());
		base.Deserialise(json);
	}	
}}
