// Stand-in for UnityEngine's legacy Animation types (Unity engine, not available outside Unity); they animate nothing, but a one-shot clip ends after its length.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationClip playing;
		float start;
		bool running;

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

		public bool Play() { playing = clip; start = Time.s_Time; return running = clip != null; }
		public bool Play(string animation) { playing = null; return running = true; }
		public void Stop() { running = false; }
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public void SampleAnimation(GameObject go, float time) { }
	}

	public sealed class AnimationState : TrackedReference
	{
		public float speed { get; set; } = 1f;
	}
}
