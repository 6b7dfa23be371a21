/*
 * Callback for a turn-based match, with a flag saying whether to auto-launch it.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
