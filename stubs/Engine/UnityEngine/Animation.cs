// Stand-in for UnityEngine's legacy Animation types (Unity engine, not available outside Unity); they animate nothing, but a one-shot clip ends after its length,
// an Animation with playAutomatically plays its clip when enabled, and a playing clip's events are sent (SendMessage) as its time passes them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationClip playing;
		float start;
		bool running;
		int sent;

		public AnimationClip clip { get; set; }
		public bool isPlaying
		{
			get
			{
				WrapMode m = playing == null ? WrapMode.Loop : playing.wrapMode == WrapMode.Default ? wrapMode : playing.wrapMode;
				if (running && m != WrapMode.Loop && m != WrapMode.ClampForever && Time.s_Time - start > playing.length) running = false;
				return running;
			}
		}
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public bool Play()
		{
			playing = clip;
			start = Time.s_Time;
			sent = 0;
			if (clip != null && clip.m_Events.Count > 0 && !PlayerLoop.s_Animations.Contains(this)) PlayerLoop.s_Animations.Add(this);
			return running = clip != null;
		}
		public bool Play(string animation) { playing = null; return running = true; }
		public void Stop() { running = false; playing = null; }

		// Turned on or off by its object (PlayerLoop): on, it plays its clip if it plays automatically; off, it stops.
		internal void Enabled(bool on)
		{
			if (!on) Stop();
			else if (playAutomatically) Play();
		}

		// Each frame: the events of the clip playing (once per play) whose time has passed; says whether any are left.
		internal bool Tick()
		{
			while (Left() && playing.m_Events[sent].time <= Time.s_Time - start) gameObject.SendMessage(playing.m_Events[sent++].functionName);
			return Left();
		}

		bool Left() { return playing != null && !m_Dead && sent < playing.m_Events.Count; }
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public void SampleAnimation(GameObject go, float time) { }
		public void AddEvent(AnimationEvent evt) { m_Events.Insert(m_Events.FindLastIndex(e => e.time <= evt.time) + 1, evt); }
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public sealed class AnimationState : TrackedReference
	{
		public float speed { get; set; } = 1f;
	}
}
