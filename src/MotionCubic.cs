/// <summary>
/// Cubic ease a·t³ + b·t² + c·t on clamped t, with Get(0) = 0 and Get(1) = 1. Velocity at both ends
/// equals the constructor argument. For example, 0.5 gives a = -1, b = 1.5 and c = 0.5.
/// </summary>
public class MotionCubic : Motion
{
	private float a;

	private float b;

	private float c;

	public MotionCubic(float initialNormalizedVelocity)
	{
		a = -2f + 2f * initialNormalizedVelocity;
		b = 3f - 3f * initialNormalizedVelocity;
		c = initialNormalizedVelocity;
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
		float tSquared = t * t;
		float tCubed = tSquared * t;
		return a * tCubed + b * tSquared + c * t;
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
		return 3f * a * t * t + 2f * b * t + c;
	}
}
