// Stand-in for UnityEngine's Application (Unity engine, not available outside Unity).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, IPhonePlayer, PS3, XBOX360, Android, WP8Player, MetroPlayerARM }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Norwegian, Portuguese, Russian, Spanish, Swedish, Turkish }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback s_LogCallback;
		static string s_PersistentDataPath;

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					s_PersistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(local == "" ? Path.GetTempPath() : local, "EvneDor");
				}
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}
		/// <summary>
		/// Always Android in this stub, whereas Unity reports the platform the player actually runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string loadedLevelName { get { return PlayerLoop.LoadedLevelName; } }
		public static int streamedBytes { get { return 0; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string unityVersion { get { return "5.x stand-in"; } }
		public static bool quitRequested { get; set; }

		public static void LoadLevel(string name) { PlayerLoop.LoadScene(name); }
		/// <summary>
		/// OpenURL and Quit only log here (Quit also sets quitRequested), while Unity opens the URL
		/// and shuts the player down.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }
		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
	}
}
