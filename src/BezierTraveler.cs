/*
 * Holds one curve and a distance along it, and converts that distance to t through Walk on every
 * position or tangent query.
 */
using UnityEngine;

public struct BezierTraveler
{
	private Bezier p_bezier;
	private float p_distance;

	public BezierTraveler(Bezier bezier)
	{
		p_bezier = bezier;
		p_distance = 0;
	}

	public BezierTraveler(Bezier bezier, float distance)
	{
		p_bezier = bezier;
		p_distance = distance;
	}

	public Vector3 position
	{
		get
		{
			float t = p_bezier.Walk(p_distance);
			return p_bezier.Interpolate(t);
		}
	}

	public Vector3 tangent
	{
		get
		{
			float t = p_bezier.Walk(p_distance);
			return p_bezier.Tangent(t);
		}
	}

	public Vector3 tangentNormalized
	{
		get
		{
			float t = p_bezier.Walk(p_distance);
			return p_bezier.TangentNormalized(t);
		}
	}

	public float distance
	{
		get
		{
			return p_distance;
		}
	}

	public float curveLength
	{
		get
		{
			return p_bezier.length;
		}
	}

	public Bezier curve
	{
		get
		{
			return p_bezier;
		}
	}

	//return exess distance
	public float Advance(float distance)
	{
		p_distance += distance;
		if (p_distance > p_bezier.length)
		{
			return p_distance - p_bezier.length;
		}
		else
			return 0;
	}
}
