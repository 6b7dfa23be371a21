// Stand-in for UnityEngine's legacy Animation types (Unity engine, not available outside Unity); they keep state and animate nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }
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

		public bool Play() { isPlaying = clip != null; return isPlaying; }
		public bool Play(string animation) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class AnimationClip : Object
	{
		public WrapMode wrapMode { get; set; }
		public void SampleAnimation(GameObject go, float time) { }
	}

	public sealed class AnimationState : TrackedReference
	{
		public float speed { get; set; } = 1f;
	}
}
