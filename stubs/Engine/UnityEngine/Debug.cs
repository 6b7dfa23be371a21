// Stand-in for UnityEngine's Debug and LogType (Unity engine, not available outside Unity): writes to the console and the registered log callback.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		// The host runs the game as a release player, not a development build.
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Write(message, "", LogType.Log); }
		public static void LogWarning(object message) { Write(message, "", LogType.Warning); }
		public static void LogError(object message) { Write(message, "", LogType.Error); }
		public static void LogError(object message, Object context) { Write(message, "", LogType.Error); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }

		static void Write(object message, string stackTrace, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.LogCallback callback = Application.s_LogCallback;
			if (callback != null)
			{
				callback(text, stackTrace, type);
			}
		}
	}
}
