/*
 * A store request with no fields. Serialising adds only this class name to the base members.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Store.Cache
{
	public class GetStoreDataVersion : SelnoRelRequest
	{			
	public GetStoreDataVersion()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Cache.GetStoreDataVersion";
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    		base.Deserialise(json);
	}	
}}
