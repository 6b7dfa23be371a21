/*
 * A request with no fields of its own. Its dictionary form holds only the base members and this
 * class name.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Ribbit.LoadBalancing
{
	public class GetServerList : SelnoRelRequest
	{			
	public GetServerList()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Ribbit.LoadBalancing.GetServerList";
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    		base.Deserialise(json);
	}	
}}
