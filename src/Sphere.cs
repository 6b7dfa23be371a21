/*
 * Sphere value with a point test, an overlap test and an approximate bounding sphere built from
 * points.
 */
using UnityEngine;
using System;

[Serializable]
public struct Sphere
{
	[SerializeField]
	public Vector3 m_Position;
	[SerializeField]
	public float m_Radius;

	public Sphere(Vector3 position, float radius)
	{
		m_Position = position;
		m_Radius = radius;
	}

	public static Sphere Bounding(Vector3[] points)
	{
		// The center is the midpoint of the farthest-apart pair, and the radius reaches the
		// farthest point from it. Every point is enclosed, but the sphere is not always minimal.
		// With one point there is no pair, so the center stays at the origin.
		Vector3 center = Vector3.zero;
		float radius = 0;
		
		float max_distance = 0;
		for (int i = 0; i < points.Length; i++)
		{
			for (int j = i + 1; j < points.Length; j++)
			{
				float test_distance = (points[i] - points[j]).magnitude;
				if (test_distance > max_distance)
				{
					max_distance = test_distance;
					center = (points[i] + points[j]) * 0.5f;
				}
			}
		}
		
		for (int i = 0; i < points.Length; i++)
		{
			float test_distance = (center - points[i]).magnitude;
			if (test_distance > radius)
			{
				radius = test_distance;
			}
		}
		
		return new Sphere(center, radius);
	}

	public bool Contains(Vector3 point)
	{
		return (m_Position - point).sqrMagnitude <= m_Radius * m_Radius;
	}

	/// <summary>
	/// True whenever the two spheres touch or overlap.
	/// </summary>
	public bool Contains(Sphere b)
	{
		float radius_sum = m_Radius + b.m_Radius;
		return (m_Position - b.m_Position).sqrMagnitude <= radius_sum * radius_sum;
	}
}
