// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs, ObscuredInt and ObscuredFloat (CodeStage.AntiCheat.ObscuredTypes): plain values kept in PlayerPrefs, no encryption.
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
		public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
		public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
		public static void Save() { PlayerPrefs.Save(); }
		public static string GetString(string key) { return PlayerPrefs.GetString(key); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
		public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
		public static bool GetBool(string key) { return GetInt(key) == 1; }
		public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }
		public static float GetFloat(string key) { float v; float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v); return v; }
		public static void SetFloat(string key, float value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static long GetLong(string key) { long v; long.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; }
		public static void SetLong(string key, long value) { SetString(key, value.ToString(CultureInfo.InvariantCulture)); }
	}

	public struct ObscuredInt
	{
		/// <summary>
		/// The int is held as it is in memory, whereas Anti-Cheat Toolkit stores it encrypted and
		/// decrypts it on each conversion.
		/// </summary>
		int m_Value;
		public static implicit operator ObscuredInt(int value) { return new ObscuredInt { m_Value = value }; }
		public static implicit operator int(ObscuredInt value) { return value.m_Value; }
		public override string ToString() { return m_Value.ToString(); }
	}

	public struct ObscuredFloat
	{
		/// <summary>
		/// Likewise a plain float here, unlike the toolkit's encrypted in-memory value.
		/// </summary>
		float m_Value;
		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat { m_Value = value }; }
		public static implicit operator float(ObscuredFloat value) { return value.m_Value; }
		public override string ToString() { return m_Value.ToString(); }
	}
}
