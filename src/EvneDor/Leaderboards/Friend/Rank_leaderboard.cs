/*
 * Defines the wire messages for friend and ranked leaderboards: requests that reuse the standard
 * GetLeaderboard fields, a request for a rank list, two responses, a per-rank record and an error.
 * Each type writes itself into a string-keyed dictionary in SerialiseMembers. It calls the base
 * first, so its own "$classname" replaces whatever the base wrote. In Deserialise it fills its own
 * fields before handing the same dictionary to the base. Integers are read as long and narrowed to
 * int, and arrays are read as lists and turned into typed arrays.
 */
using System.Collections.Generic;
using EvneDor;



namespace EvneDor.Leaderboards.Friend
{
	/// <summary>
	/// Adds no fields of its own, so the only difference between its output and GetLeaderboard's is
	/// the $classname value it writes.
	/// </summary>
	public class GetFriendLeaderboard
		: EvneDor.Leaderboards.Standard.GetLeaderboard
	{
	public GetFriendLeaderboard()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		// base.SerialiseMembers ran first and wrote the standard $classname, so this line
		// overwrites it; moving it above the base call would leave the base name in the
		// dictionary.
		json["$classname"] = "EvneDor.Leaderboards.Friend.GetFriendLeaderboard";
		// The base call already wrote these three keys from the same fields, so these writes leave
		// the values unchanged.
		json["LeaderboardKey"] = LeaderboardKey;
		json["UserBuffer"] = UserBuffer;
		json["Ascending"] = Ascending;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		LeaderboardKey = SafeDeserialisation.GetValueOrDefault<string>(json, "LeaderboardKey");
		// UserBuffer is read as long and narrowed to int by the cast, so a stored value beyond int
		// range will not come back as the same number.
		UserBuffer = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "UserBuffer");
		Ascending = SafeDeserialisation.GetValueOrDefault<bool>(json, "Ascending");
		base.Deserialise(json);
	}

	}



}

namespace EvneDor.Leaderboards.Ranked
{

	/// <summary>
	/// Like the friend request, it adds no fields and differs from GetLeaderboard only in the
	/// $classname it writes.
	/// </summary>
	public class GetRankedLeaderboard
		: EvneDor.Leaderboards.Standard.GetLeaderboard
	{
	public GetRankedLeaderboard()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Ranked.GetRankedLeaderboard";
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

	/// <summary>
	/// Carries only a LeaderboardKey, and derives from SelnoRelRequest directly rather than from
	/// GetLeaderboard, so it has no UserBuffer or Ascending.
	/// </summary>
	public class GetRanksList
		: SelnoRelRequest
	{
	public string LeaderboardKey;
	public GetRanksList()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Ranked.GetRanksList";
		json["LeaderboardKey"] = LeaderboardKey;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		LeaderboardKey = SafeDeserialisation.GetValueOrDefault<string>(json, "LeaderboardKey");
		base.Deserialise(json);
	}

	}

	/// <summary>
	/// One rank's worth of data: its Entries array plus two ints. GetRankedLeaderboardResponse
	/// carries an array of these.
	/// </summary>
	public class LeaderboardRank
		: SelnoRelObject
	{
	public EvneDor.Leaderboards.Standard.LeaderboardEntry[] Entries;
	public int RankIndex;
	public int RankBoundary;
	public LeaderboardRank()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Ranked.LeaderboardRank";
		// The array is stored as is, not as a list, while Deserialise expects a List<object> under
		// this key.
		json["Entries"] = Entries;
		json["RankIndex"] = RankIndex;
		json["RankBoundary"] = RankBoundary;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		// Reading goes from the list to an object array via SafelyToArray, then to a typed
		// LeaderboardEntry array via ConvertArray<T>.
		Entries = EvneDorTools.ConvertArray<EvneDor.Leaderboards.Standard.LeaderboardEntry>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "Entries")));
		RankIndex = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "RankIndex");
		RankBoundary = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "RankBoundary");
		base.Deserialise(json);
	}

	}

	public class GetRankedLeaderboardResponse
		: SelnoRelResponse
	{
	public LeaderboardRank[] Ranks;
	public GetRankedLeaderboardResponse()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Ranked.GetRankedLeaderboardResponse";
		json["Ranks"] = Ranks;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		// Same list-to-array path as LeaderboardRank.Entries, here with LeaderboardRank as the
		// element type.
		Ranks = EvneDorTools.ConvertArray<LeaderboardRank>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "Ranks")));
		base.Deserialise(json);
	}

	}

	public class GetRanksListResponse
		: SelnoRelResponse
	{
	public int[] Ranks;
	public int OwnScore;
	public GetRanksListResponse()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Ranked.GetRanksListResponse";
		json["Ranks"] = Ranks;
		json["OwnScore"] = OwnScore;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		// Same list-to-array path with int as the element type; OwnScore is narrowed from long
		// like the other integers.
		Ranks = EvneDorTools.ConvertArray<int>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "Ranks")));
		OwnScore = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "OwnScore");
		base.Deserialise(json);
	}

	}

	/// <summary>
	/// An error type whose only payload is the inherited message field, which it writes and reads
	/// under the lowercase key "message".
	/// </summary>
	public class RankedLeaderboardNotReady
		: SelnoRelError
	{
	public RankedLeaderboardNotReady()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Leaderboards.Ranked.RankedLeaderboardNotReady";
		json["message"] = message;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		message = SafeDeserialisation.GetValueOrDefault<string>(json, "message");
		base.Deserialise(json);
	}

	}



}
