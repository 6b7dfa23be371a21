// Stand-in for UnityEngine's audio types (Unity engine, not available outside Unity); they keep state and play nothing.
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
		bool paused;

		public AudioClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float time { get; set; }
		public float volume { get; set; } = 1f;

		public void Play() { isPlaying = true; paused = false; }
		public void Stop() { isPlaying = paused = false; time = 0f; }
		public void Pause() { paused = isPlaying; isPlaying = false; }
		public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
	}
}
