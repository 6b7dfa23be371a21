// Stand-in for UnityEngine's PlayerPrefs (Unity engine, not available outside Unity): kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_Data;
		static string s_Dir;

		static string FilePath { get { return Path.Combine(s_Dir, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Data
		{
			get
			{
				if (s_Data == null || s_Dir != Application.persistentDataPath)
				{
					s_Dir = Application.persistentDataPath;
					s_Data = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (KeyValuePair<string, JsonElement> kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
						{
							s_Data[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? kv.Value.GetInt32() : kv.Value.GetString();
						}
					}
				}
				return s_Data;
			}
		}

		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Data.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Data.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static void DeleteKey(string key) { Data.Remove(key); }
		public static void DeleteAll() { Data.Clear(); }

		/// <summary>
		/// Values reach the file only through this method; Unity also writes PlayerPrefs when the
		/// application quits, and this stub does not.
		/// </summary>
		public static void Save()
		{
			string json = JsonSerializer.Serialize(Data);
			Directory.CreateDirectory(s_Dir);
			File.WriteAllText(FilePath + ".tmp", json);
			File.Move(FilePath + ".tmp", FilePath, true);
		}
	}
}
