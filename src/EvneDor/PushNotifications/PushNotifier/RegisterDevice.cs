/*
 * Registers a device for push notifications by sending a device id and a platform name.
 */
using System;
using System.Collections.Generic;
using EvneDor.PushNotifications;

namespace EvneDor.PushNotifications.PushNotifier
{
	public class RegisterDevice : SelnoRelRequest
	{		
		
		public String DeviceId;

	
		public String Platform;

	public RegisterDevice(String deviceId, PushNotificationPlatform platform)
	{
		DeviceId = deviceId;
		// The platform enum is stored as its name string, so the dictionary carries text and
		// Deserialise reads Platform back as a string, not as an enum.
		Platform = platform.ToString();
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.PushNotifications.PushNotifier.RegisterDevice";
		json["DeviceId"] = DeviceId;
		json["Platform"] = Platform;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    DeviceId = json.GetValueOrDefault<String>("DeviceId");
        Platform = json.GetValueOrDefault<String>("Platform");
		base.Deserialise(json);
	}	
}}
