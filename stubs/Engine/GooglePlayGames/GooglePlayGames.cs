// Stand-in for the Google Play Games plugin types the game names (PlayGamesPlatform and the GooglePlayGames.BasicApi types its delegates use): sign-in and reporting go through the Social stand-in.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform s_Instance;
		public static PlayGamesPlatform Activate() { return s_Instance ?? (s_Instance = new PlayGamesPlatform()); }
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }
	public class TurnBasedMatch { }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public interface IConflictResolver { }
	public interface ISavedGameMetadata { }
}
