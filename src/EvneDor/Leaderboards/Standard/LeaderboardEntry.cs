/*
 * Describes one leaderboard row: the player's basic social information, their score and whether
 * the row is the caller's own. GetLeaderboardResponse builds its array of these from a list of
 * nested dictionaries.
 */
using System;
using System.Collections.Generic;
using EvneDor.UserAccount.Common;

namespace EvneDor.Leaderboards.Standard
{
	public class LeaderboardEntry : SelnoRelObject
	{		
		
		public BasicSocialUserInformation User;

	
		public Int32 Score;

		
		public Boolean IsMe;

	public LeaderboardEntry()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Standard.LeaderboardEntry";
		json["User"] = User;
		json["Score"] = Score;
		json["IsMe"] = IsMe;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    // The nested dictionary is turned into an object by EvneDorTools.ConvertObject and then
	    // cast, so a result of another type makes the cast throw.
	    User = (EvneDor.UserAccount.Common.BasicSocialUserInformation) EvneDorTools.ConvertObject(json.GetValueOrDefault<Dictionary<String, Object>>("User"));
        Score = (Int32) json.GetValueOrDefault<Int64>("Score");
        IsMe = json.GetValueOrDefault<Boolean>("IsMe");
		base.Deserialise(json);
	}	
}}
