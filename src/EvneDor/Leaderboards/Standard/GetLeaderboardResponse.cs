/*
 * Holds a leaderboard reply, the entry array and an estimate of the caller's own position, and
 * copies it to and from a string-keyed dictionary. SerialiseMembers calls the base first, so the
 * class name set here replaces any the base wrote.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Leaderboards.Standard
{
	public class GetLeaderboardResponse : SelnoRelResponse
	{		
		
		public LeaderboardEntry[] Entries;

	
		public Int32 PersonalPositionEstimate;

	public GetLeaderboardResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Standard.GetLeaderboardResponse";
		json["Entries"] = Entries;
		json["PersonalPositionEstimate"] = PersonalPositionEstimate;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    Entries = EvneDorTools.ConvertArray<LeaderboardEntry>(json.GetValueOrDefault<List<Object>>("Entries").SafelyToArray());
        // The value is read as Int64 and narrowed to Int32.
        PersonalPositionEstimate = (Int32) json.GetValueOrDefault<Int64>("PersonalPositionEstimate");
		base.Deserialise(json);
	}	
}}
