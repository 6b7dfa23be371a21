/*
 * Straight segment from p0 to p1 whose t runs from 0 to 1; Bezier uses it for its straight case
 * and for each chord when intersecting planes.
 */
using UnityEngine;
using System;

[Serializable]
public struct Segment
{
	#region precalculated values
	[HideInInspector][SerializeField]
	private Vector3 p_p0;
	[SerializeField][HideInInspector]
	private Vector3 p_p1;
	#endregion
	
	public Segment(Vector3 p0, Vector3 p1)
	{
		p_p0 = p0;
		p_p1 = p1;
	}
	
	public void Set(Vector3 p0, Vector3 p1)
	{
		p_p0 = p0;
		p_p1 = p1;
	}
	
	public Vector3 p0
	{
		get
		{
			return p_p0;
		}
		set
		{
			p_p0 = value;
		}
	}
	
	public Vector3 p1
	{
		get
		{
			return p_p1;
		}
		set
		{
			p_p1 = value;
		}
	}

	public float length
	{
		get
		{
			return  (p_p1 - p_p0).magnitude;
		}
	}
	
	public Vector3 Interpolate(float t)
	{
		return Vector3.Lerp (p_p0, p_p1, t);
	}
	
	public Vector3 Tangent(float t)
	{
		return p_p1 - p_p0;
	}
	
	public Vector3 TangentNormalized(float t)
	{
		return Tangent(t).normalized;
	}

	public float Walk(float distance)
	{
		return distance / length;
	}
	
	public float IntersectPlane(Vector3 point, Vector3 normal)
	{
		//http://geomalgorithms.com/a05-_intersect-1.html

		Vector3 u = p_p1 - p_p0;
		Vector3 w = point - p_p0;
		
		float normalDotU = Vector3.Dot(normal, u);
		float normalDotW = Vector3.Dot(normal, w);
		
		// Zero means the segment is parallel to the plane.
		if (normalDotU == 0.0f)
		{
			return float.NaN;
		}
		
		// Solves dot(normal, p0 + t·u - point) = 0 for t. Example: p0 at the origin, p1 at
		// (0,0,10), and a plane through (0,0,3) with normal (0,0,1) give 3/10 = 0.3.
		float fraction = normalDotW / normalDotU;
		
		if (fraction >= 0.0f && fraction <= 1.0f)
		{
			return fraction;
		}
		else
		{
			return float.NaN;
		}
	}
}
