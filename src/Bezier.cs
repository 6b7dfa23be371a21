/*
 * Models a cubic Bezier curve and keeps a 16-entry table that maps equal steps of arc length to
 * the curve parameter t, so callers can move along the curve by distance. Each control-point
 * change rebuilds the table and the cached length in p_BuildArcTable, which measures with
 * p_Distance, a 128-step polyline over Interpolate. Walk reads the table from distance to t, and
 * AproxDistance reads it from t to distance. A curve whose inner control points sit on its
 * endpoints is treated as a straight line with no table.
 */
using UnityEngine;
using System;

[Serializable]
public struct Arclength
{
	public float m_t;
	public float m_distance;

	public Arclength(float t, float distance)
	{
		m_t = t;
		m_distance = distance;
	}
}

[Serializable]
public class Bezier
{
	//max precision
	private const int numArcPoints = 16;
	//good aproximations of curve length start from
	private const int lengthAproxSegments = 128;

	/// <summary>
	/// Set when p0 equals p1 and p2 equals p3; every query then uses the chord from p0 to p3.
	/// </summary>
	[HideInInspector][SerializeField]
	private bool p_stright;
	#region precalculated values
	[SerializeField][HideInInspector]
	private Vector3 p_p0;
	[SerializeField][HideInInspector]
	private Vector3 p_p1;
	[HideInInspector][SerializeField]
	private Vector3 p_p2;
	[HideInInspector][SerializeField]
	private Vector3 p_p3;
	[SerializeField][HideInInspector]
	private float p_length;
	[HideInInspector][SerializeField]
	private float p_segmentLength;
	/// <summary>
	/// Entry i holds the t where i × p_segmentLength of length has been covered; the first and last
	/// entries are pinned to 0 and 1.
	/// </summary>
	[HideInInspector][SerializeField]
	private float[] p_arcTable;
	#endregion

	public Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		p_p0 = p0;
		p_p1 = p1;
		p_p2 = p2;
		p_p3 = p3;

		p_length = 0;
		p_segmentLength = 0;
		if(p_p0 == p_p1 && p_p2 == p_p3)
		{
		p_stright = true;
			p_arcTable = null;
			
			p_length = (p_p0 - p_p3).magnitude;
			p_segmentLength = p_length;
		}
		else
		{
		p_stright = false;
			p_arcTable = null;

		p_length = 0;
		p_segmentLength = 0;
		p_BuildArcTable();
		}
	}

	/// <summary>
	/// Assigns all four points before one rebuild; each point setter below rebuilds on its own.
	/// </summary>
	public void Set(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		p_p0 = p0;
		p_p1 = p1;
		p_p2 = p2;
		p_p3 = p3;
		p_BuildArcTable();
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
			p_BuildArcTable();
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
			p_BuildArcTable();
		}
	}

	public Vector3 p2
	{
		get
		{
			return p_p2;
		}
		set
		{
			p_p2 = value;
			p_BuildArcTable();
		}
	}

	public Vector3 p3
	{
		get
		{
			return p_p3;
		}
		set
		{
			p_p3 = value;
			p_BuildArcTable();
		}
	}

	public float length
	{
		get
		{
			return p_length;
		}
	}

	public Vector3 Interpolate(float t)
	{
		if (p_stright)
		{
			Vector3 delta = p_p3-p_p0;
			return p_p0 + delta * t;
		}
		else
		{
			// Before the start, the point is extrapolated along the start direction: t = -0.1 on a
			// 20-unit curve lands 2 units behind p0.
			if (t < 0)
			{
				Vector3 delta = TangentNormalized(0);
				float dis = p_length * t;
				return p_p0 + delta * dis;
			}

			float t2 = t * t;
			float t3 = t2 * t;
			
			// Expanded Bernstein form: p0(1-t)³ + 3p1·t(1-t)² + 3p2·t²(1-t) + p3·t³.
			return p_p0 + (-p_p0 * 3f + t * (3f * p_p0 - p_p0 * t)) * t +
				(3f * p_p1 + t * (-6f * p_p1 + p_p1 * 3f * t)) * t +
				(p_p2 * 3f - p_p2 * 3f * t) * t2 + p_p3 * t3;
		}
	}

	public Vector3 Tangent(float t)
	{
		if (p_stright)
		{
			return p_p3 - p_p0;
		}
		else
		{
			Vector3 AB = Vector3.Lerp(p_p0, p_p1, t);
			Vector3 BC = Vector3.Lerp(p_p1, p_p2, t);
			Vector3 CD = Vector3.Lerp(p_p2, p_p3, t);
			Vector3 ABC = Vector3.Lerp(AB, BC, t);
			Vector3 BCD = Vector3.Lerp(BC, CD, t);
			
			// ABC equals BCD where the derivative vanishes; the chord is then returned without
			// normalizing.
			if(ABC == BCD)
			{
				return p_p3 - p_p0;
			}
			else
			{
				return (BCD - ABC).normalized;
			}
		}
	}

	public Vector3 TangentNormalized(float t)
	{
		return Tangent(t).normalized;
	}

	public float Walk(float distance)
	{
		if (p_stright)
		{
			return distance / p_length;
		}
		else
		{
			//handles negative & can skip post processing
			if (distance <= 0)
			{
				return distance / p_length;
			}

			//can skip post processing
			else if (distance >= p_length)
			{
				return 1;
			}

			// Example: length 30 gives p_segmentLength 2; distance 5 gives find 2.5, so t lies
			// halfway between entries 2 and 3. The earlier >= length branch keeps aboveIndex + 1
			// inside the table.
			float find = distance / p_segmentLength;
			int aboveIndex = Mathf.FloorToInt(find);
			float dif = find - aboveIndex;
			return Mathf.Lerp(p_arcTable[aboveIndex], p_arcTable[aboveIndex + 1], dif);
		}
	}

	public float AproxDistance(float t)
	{
		if (p_stright)
		{
			return p_length * t;
		}
		else
		{
			//handles negative & can skip post processing
			if (t <= 0)
			{
				return 0;
			}
			
			// Brackets t between the first larger entry and the one before it and interpolates
			// their distances; a t at or past 1 falls through to the full length.
			for (int i = 1; i < p_arcTable.Length; i++)
			{
				if (p_arcTable[i] > t)
				{
					float tBelow = p_arcTable[i-1];
					float tAbove = p_arcTable[i];

					if (tBelow == tAbove)
					{
						return p_segmentLength * i;
					}

					float dif = tAbove-tBelow;
					float find = (1f / dif) * (t - tBelow);
					float dBelow = p_segmentLength * (i - 1);
					float dAbove = p_segmentLength * i;
					return Mathf.Lerp(dBelow, dAbove, find);
				}
			}

			return p_length;
		}
	}
	
	private void p_BuildArcTable()
	{
		// Must be set first, since p_Distance calls Interpolate, which branches on this flag.
		p_stright = (p_p0 == p_p1 && p_p2 == p_p3);

		if (p_stright)
		{
			p_arcTable = null;

			p_length = (p_p0 - p_p3).magnitude;
			p_segmentLength = p_length;
		}
		else
		{
			if (p_arcTable == null)
			{
				p_arcTable = new float[numArcPoints];
			}

			if (p_arcTable == null)
			{
				p_arcTable = new float[numArcPoints];
			}
		
			//accurate length
			p_length = p_Distance (1);
			p_segmentLength = p_length / (numArcPoints - 1.0f);
			
			//quickest method to aproximate from distance to fraction, then store values in table
			for (int i = 1; i < (numArcPoints - 1); i++)
			{
				float find = p_segmentLength * i;
				float find_t = 1 / 2.0f;
				float tdif = 1 / 4.0f;
				float got = p_Distance (find_t);
				while (Mathf.Abs (find - got) > 0.01f)
				{
					find_t = (got > find) ? (find_t - tdif) : (find_t + tdif);
					got = p_Distance (find_t);
					tdif /= 2;
					if(tdif < 0.00001f)
						break;
				}
				p_arcTable[i] = find_t;
			}
			p_arcTable [0] = 0;
			p_arcTable [numArcPoints - 1] = 1;
		}
	}
	
	private float p_Distance(float t = 1)
	{
		float distance = 0;
		// Steps of 1/128 in t while i < 128t + 1, so a t between steps rounds up: t = 0.3 measures
		// to 39/128.
		float numSegments = lengthAproxSegments * t;
		Vector3 last = p_p0;
		for (int i = 1; i < numSegments + 1; i++)
		{
			float fraction = i / (float)lengthAproxSegments;
			Vector3 interp = Interpolate(fraction);
			distance += (interp - last).magnitude;
			last = interp;
		}
		return distance;
	}

	public float IntersectPlane(Vector3 point, Vector3 normal)
	{
		if (p_stright)
		{
			Segment seg = new Segment(p_p0, p_p3);
			float result = seg.IntersectPlane(point, normal);

			if (float.IsNaN(result))
			{
				return float.NaN;
			}
			else
			{
				return result;
			}
		}
		else
		{
			// Intersects each chord of the table polyline with the plane and maps the chord
			// fraction to t between the two table values. It keeps the hit whose curve point lies
			// nearest the given point, and returns NaN if no chord crosses.
			float distance = float.MaxValue;
			float fration = -1;

			Vector3 pos = p_p0;
			for (int i = 1; i < p_arcTable.Length; i++)
			{
				Vector3 tar = Interpolate(p_arcTable[i]);

				Segment temp = new Segment(pos, tar);
				float result = temp.IntersectPlane(point, normal);
				pos = tar;
				if (float.IsNaN(result)) continue;

				float distance_full = Mathf.Lerp(p_arcTable[i - 1], p_arcTable[i], result);
				Vector3 sub = Interpolate(distance_full);
				float temp_dist = (point - sub).sqrMagnitude;
				if (temp_dist < distance)
				{
					distance = temp_dist;
					fration = distance_full;
				}
			}

			return (fration < 0) ? float.NaN : fration;
		}
	}

	public void DrawGizmo()
	{
		if (p_stright)
		{
			Gizmos.DrawLine(p_p0, p_p3);

			Vector3 offset = Vector3.up * 0.25f;
			Gizmos.DrawLine(p_p0 + offset, p_p3 + offset);

			for (int i = 1; i < numArcPoints; i++)
			{
				Vector3 first = Interpolate(i / (numArcPoints - 1f));
				Gizmos.DrawWireCube(first, Vector3.one * 0.3f);
			}
		}
		else
		{
			Vector3 last = p_p0;
			for (int i = 1; i < p_arcTable.Length; i++)
			{
				Vector3 first = Interpolate(p_arcTable[i]);
				Gizmos.DrawLine(last, first);
				Gizmos.DrawWireCube(first, Vector3.one * 0.3f);

				last = first;
			}
		}
	}
}
