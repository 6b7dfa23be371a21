// Stand-in for UnityEngine's Social and UnityEngine.SocialPlatforms interfaces (Unity engine): the local user signs in on a later frame; reported progress and scores are kept and read back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform { }
	public interface IUserProfile { string userName { get; } }
	public interface ILocalUser : IUserProfile { void Authenticate(Action<bool> callback); }
	public interface IAchievement { string id { get; } }
}

namespace UnityEngine
{
	public static class Social
	{
		internal static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
		internal static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		public static ILocalUser localUser { get; } = new LocalUser();

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			// Lists only the IDs reported in this run, read from Progress, instead of loading the
			// user's achievements from a platform service.
			IAchievement[] list = Progress.Keys.Select(k => (IAchievement)new Achievement { id = k }).ToArray();
			SdkLater.Run(() => callback(list));
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Progress[achievementID] = progress;
			SdkLater.Run(() => callback?.Invoke(true));
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Scores[board] = score;
			SdkLater.Run(() => callback?.Invoke(true));
		}

		/// <summary>
		/// These only log; Unity's Social shows the active platform's achievements or leaderboard
		/// screen.
		/// </summary>
		public static void ShowAchievementsUI() { Debug.Log("[Social] achievements UI"); }
		public static void ShowLeaderboardUI() { Debug.Log("[Social] leaderboard UI"); }

		class LocalUser : ILocalUser
		{
			public string userName { get; private set; }
			public void Authenticate(Action<bool> callback) { SdkLater.Run(() => { userName = "Player"; callback(true); }); }
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
		}
	}
}
