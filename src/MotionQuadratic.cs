/// <summary>
/// Quadratic ease a·t² + b·t on clamped t, where b is the starting velocity and a = 1 − b, so
/// Get(1) = 1. The end velocity is 2 − b; for example, b = 0.5 ends at 1.5.
/// </summary>
public class MotionQuadratic : Motion
{
	private float a;

	private float b;

	public MotionQuadratic(float initialNormalizedVelocity)
	{
		b = initialNormalizedVelocity;
		a = 1f - b;
	}

	public override float Get(float t)
	{
		if (t > 1f)
		{
			t = 1f;
		}
		else if (t < 0f)
		{
			t = 0f;
		}
		return a * t * t + b * t;
	}

	public override float GetVelocity(float t)
	{
		if (t > 1f)
		{
			t = 1f;
		}
		else if (t < 0f)
		{
			t = 0f;
		}
		return 2f * a * t + b;
	}
}
