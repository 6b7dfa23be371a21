// Stand-in for Prime31's AdMob plugin and JsonExtensions (Prime31 namespace): an interstitial loads on a later frame and is used up when shown, full-screen (SdkLater.Show).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
	public static class AdMob
	{
		static bool s_Ready;

		public static event Action interstitialReceivedAdEvent;
		public static event Action<string> interstitialFailedToReceiveAdEvent;

		public static void requestInterstital(string androidInterstitialUnitId, string iosInterstitialUnitId)
		{
			SdkLater.Run(() => { s_Ready = true; interstitialReceivedAdEvent?.Invoke(); });
		}

		public static bool isInterstitalReady() { return s_Ready; }
		public static void displayInterstital()
		{
			s_Ready = false;
			SdkLater.Show(null, null);
		}
	}

	public static class JsonExtensions
	{
		public static string toJson(this object obj) { return JsonSerializer.Serialize(obj); }

		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (JsonProperty p in JsonDocument.Parse(json).RootElement.EnumerateObject())
			{
				result[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
			}
			return result;
		}
	}
}
