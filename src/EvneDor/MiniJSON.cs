// The library's MiniJSON: JSON text to and from Dictionary<string,object>, List<object>, long, double, string, bool and null.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace EvneDor.MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Gives null for null or malformed text.
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (var doc = JsonDocument.Parse(json))
					return Read(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var property in element.EnumerateObject())
						dict[property.Name] = Read(property.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in element.EnumerateArray())
						list.Add(Read(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		// Nested SelnoRelObjects, arrays and dictionaries are written out in full.
		public static string Serialize(object obj)
		{
			return JsonSerializer.Serialize(SelnoRelObject.Plain(obj), s_Options);
		}
	}
}
