/// <summary>
/// Linear motion: Get clamps t to the range 0 to 1 and returns it, and the velocity is always 1.
/// </summary>
public class Motion
{
	protected Motion() {
	}

	public virtual float Get(float t)
	{
		if (t > 1f)
		{
			t = 1f;
		}
		else if (t < 0f)
		{
			t = 0f;
		}
		return t;
	}

	public virtual float GetVelocity(float t)
	{
		return 1f;
	}
}
