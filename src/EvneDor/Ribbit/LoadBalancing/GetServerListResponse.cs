/*
 * Carries a list of server strings and an Int64 time value and copies both to and from the
 * dictionary. The keys match the lower-case field names exactly, so renaming either side breaks
 * the round trip.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Ribbit.LoadBalancing
{
	public class GetServerListResponse : SelnoRelResponse
	{		
		
		public System.String[] serverList;

	
		public Int64 dateTime;

	public GetServerListResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Ribbit.LoadBalancing.GetServerListResponse";
		json["serverList"] = serverList;
		json["dateTime"] = dateTime;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    serverList = EvneDorTools.ConvertArray<System.String>(json.GetValueOrDefault<List<Object>>("serverList").SafelyToArray());
        dateTime = json.GetValueOrDefault<Int64>("dateTime");
		base.Deserialise(json);
	}	
}}
