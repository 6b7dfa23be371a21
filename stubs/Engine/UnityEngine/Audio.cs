// Stand-in for UnityEngine's audio types (Unity engine, not available outside Unity); they keep state and play nothing; a one-shot source stops once its clip's length has played on the engine's (unscaled) clock.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioListener : Behaviour { }

	public sealed class AudioSettings
	{
		public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
	}

	public sealed class AudioSource : Behaviour
	{
		bool paused, playing;
		float start, pausedAt;

		public AudioClip clip { get; set; }
		public bool isPlaying
		{
			get
			{
				if (playing && !loop && Time.realtimeSinceStartup - start >= (clip != null ? clip.length : 0f)) playing = false;
				return playing;
			}
		}
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float time { get; set; }
		public float volume { get; set; } = 1f;

		public void Play() { playing = true; paused = false; start = Time.realtimeSinceStartup; }
		public void Stop() { playing = paused = false; time = 0f; }
		public void Pause() { paused = isPlaying; playing = false; pausedAt = Time.realtimeSinceStartup; }
		public void UnPause() { if (paused) { playing = true; paused = false; start += Time.realtimeSinceStartup - pausedAt; } }
	}
}
