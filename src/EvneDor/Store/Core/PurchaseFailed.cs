/*
 * Error type for a failed store purchase. Its only data is the inherited message, which it writes
 * after the base members and reads before calling the base.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Store.Core
{
	public class PurchaseFailed : SelnoRelError
	{			
	public PurchaseFailed()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.PurchaseFailed";
		json["message"] = message;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    message = json.GetValueOrDefault<String>("message");
		base.Deserialise(json);
	}	
}}
