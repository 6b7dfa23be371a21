// Stand-in for the Google Analytics V3 Unity plugin (GoogleAnalyticsV3, EventHitBuilder, TimingHitBuilder): keeps the logged hits.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public enum DebugMode { WARNING }

	internal static readonly List<string> Hits = new List<string>();

	public string androidTrackingCode, IOSTrackingCode, otherTrackingCode, productName, bundleIdentifier, bundleVersion;
	public DebugMode logLevel;

	public void StartSession() { }
	public void StopSession() { }
	public void Dispose() { }
	/// <summary>
	/// Hits only go into the in-memory Hits list as text; nothing is sent to Google Analytics, and
	/// StartSession, StopSession and Dispose do nothing.
	/// </summary>
	public void LogEvent(EventHitBuilder builder) { Hits.Add("event " + builder.m_Text); }
	public void LogTiming(TimingHitBuilder builder) { Hits.Add("timing " + builder.m_Text); }
}

public class EventHitBuilder
{
	internal string m_Text = "";
	EventHitBuilder Add(string name, object value) { m_Text += name + "=" + value + ";"; return this; }
	public EventHitBuilder SetEventCategory(string category) { return Add("category", category); }
	public EventHitBuilder SetEventAction(string action) { return Add("action", action); }
	public EventHitBuilder SetEventLabel(string label) { return Add("label", label); }
	public EventHitBuilder SetEventValue(long value) { return Add("value", value); }
}

public class TimingHitBuilder
{
	internal string m_Text = "";
	TimingHitBuilder Add(string name, object value) { m_Text += name + "=" + value + ";"; return this; }
	public TimingHitBuilder SetTimingCategory(string category) { return Add("category", category); }
	public TimingHitBuilder SetTimingName(string name) { return Add("name", name); }
	public TimingHitBuilder SetTimingLabel(string label) { return Add("label", label); }
	public TimingHitBuilder SetTimingInterval(long interval) { return Add("interval", interval); }
}
