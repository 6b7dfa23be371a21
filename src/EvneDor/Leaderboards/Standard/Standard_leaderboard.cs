/*
 * Defines the standard leaderboard requests: SubmitScore, and GetLeaderboard, which the friend and
 * ranked requests extend. Each one writes its fields and its $classname into a dictionary after
 * the base has written. Each reads them back before passing the dictionary on to the base.
 */
using System.Collections.Generic;
using EvneDor;



namespace EvneDor.Leaderboards.Standard
{
	public class SubmitScore
		: SelnoRelRequest
	{
	/// <summary>
	/// Score is an int on the object but is read back as long and narrowed, so values outside int
	/// range do not round-trip.
	/// </summary>
	public int Score;
	public string LeaderboardKey;
	public bool Ascending;
	public SubmitScore()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Standard.SubmitScore";
		json["Score"] = Score;
		json["LeaderboardKey"] = LeaderboardKey;
		json["Ascending"] = Ascending;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		Score = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Score");
		LeaderboardKey = SafeDeserialisation.GetValueOrDefault<string>(json, "LeaderboardKey");
		Ascending = SafeDeserialisation.GetValueOrDefault<bool>(json, "Ascending");
		base.Deserialise(json);
	}

	}

	public class GetLeaderboard
		: SelnoRelRequest
	{
	public string LeaderboardKey;
	public int UserBuffer;
	public bool Ascending;
	public GetLeaderboard()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		// The friend and ranked subclasses overwrite this $classname after calling this method, so
		// this value survives only for a plain GetLeaderboard.
		json["$classname"] = "EvneDor.Leaderboards.Standard.GetLeaderboard";
		json["LeaderboardKey"] = LeaderboardKey;
		json["UserBuffer"] = UserBuffer;
		json["Ascending"] = Ascending;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		LeaderboardKey = SafeDeserialisation.GetValueOrDefault<string>(json, "LeaderboardKey");
		UserBuffer = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "UserBuffer");
		Ascending = SafeDeserialisation.GetValueOrDefault<bool>(json, "Ascending");
		base.Deserialise(json);
	}

	}



}
