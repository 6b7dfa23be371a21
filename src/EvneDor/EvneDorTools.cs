// Helpers the data classes use to read parsed JSON: typed lookups and "$classname"-driven object building.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvneDor
{
	public static class EvneDorTools
	{
		public static T[] ConvertArray<T>(Object[] values)
		{
			if (values == null)
				return null;
			var result = new T[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				var json = values[i] as Dictionary<String, Object>;
				var value = json != null ? ConvertObject(json) : values[i];
				result[i] = value is T ? (T)value : value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
			return result;
		}

		public static Object ConvertObject(Dictionary<String, Object> json)
		{
			var obj = json == null ? null : SelnoRelObjectCreator.CreateObject(json.GetValueOrDefault<String>("$classname")) as SelnoRelObject;
			if (obj != null)
				obj.Deserialise(json);
			return obj;
		}
	}

	public static class SafeDeserialisation
	{
		// A missing key, a null value or one that does not convert gives default(T); MiniJSON's long and double convert to each other.
		public static T GetValueOrDefault<T>(this Dictionary<String, Object> json, String key)
		{
			Object value;
			if (json == null || key == null || !json.TryGetValue(key, out value) || value == null)
				return default(T);
			if (value is T)
				return (T)value;
			try { return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
			catch (Exception) { return default(T); }
		}

		public static T[] SafelyToArray<T>(this List<T> list)
		{
			return list == null ? null : list.ToArray();
		}
	}
}
