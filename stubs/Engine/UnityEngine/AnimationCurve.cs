// Stand-in for UnityEngine's AnimationCurve and Keyframe (Unity engine, not available outside Unity).
namespace UnityEngine
{
	public struct Keyframe
	{
		public Keyframe(float time, float value, float inTangent, float outTangent) : this()
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	public class AnimationCurve
	{
		Keyframe[] k;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])k.Clone(); }
			set { k = (Keyframe[])(value ?? new Keyframe[0]).Clone(); System.Array.Sort(k, (a, b) => a.time.CompareTo(b.time)); }
		}
		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public float Evaluate(float time)
		{
			int n = k.Length;
			if (n == 0) return 0f;
			float t0 = k[0].time, t1 = k[n - 1].time, len = t1 - t0;
			if (time < t0)
			{
				// Only Loop wraps, and any other mode, PingPong included, clamps to the end key's
				// value, whereas Unity's curve mirrors for PingPong.
				if (preWrapMode != WrapMode.Loop || len <= 0f) return k[0].value;
				time = t1 - (t1 - time) % len;
			}
			else if (time > t1)
			{
				if (postWrapMode != WrapMode.Loop || len <= 0f) return k[n - 1].value;
				time = t0 + (time - t0) % len;
			}
			int i = 0;
			while (i < n - 2 && time >= k[i + 1].time) i++;
			if (n == 1) return k[0].value;
			Keyframe a = k[i], b = k[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return time >= b.time ? b.value : a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
	}
}
