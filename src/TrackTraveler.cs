/*
 * Moves along a path's curves in order, one BezierTraveler at a time. When the list ends, it
 * follows m_nextLocal into the linked path at its m_NextLocalIndex curve.
 */
using UnityEngine;

public struct TrackTraveler
{
	private TrackPath p_path;
	private int p_curve;
	private BezierTraveler p_bezierTraveler;

	public TrackTraveler(TrackPath path)
	{
		p_path = path;
		p_curve = 0;
		p_bezierTraveler = new BezierTraveler(p_path.m_curves[0]);
	}

	public TrackTraveler(TrackPath path, int curve)
	{
		p_path = path;
		p_curve = curve;
		p_bezierTraveler = new BezierTraveler(p_path.m_curves[p_curve]);
	}
	
	public TrackTraveler(TrackPath path, int curve, float t)
	{
		p_path = path;
		p_curve = curve;
		// t is turned into a starting distance through the curve's arc table.
		float length = p_path.m_curves[p_curve].AproxDistance(t);
		p_bezierTraveler = new BezierTraveler(p_path.m_curves[p_curve], length);
	}

	public TrackPath Path
	{
		get
		{
			return p_path;
		}
	}

	public Vector3 position
	{ get
		{
			return p_bezierTraveler.position;
		}
	}
	
	public Vector3 tangent
	{ get
		{
			return p_bezierTraveler.tangent;
		}
	}
	
	public Vector3 tangentNormalized
	{ get
		{
			return p_bezierTraveler.tangentNormalized;
		}
	}

	public Vector3 endPoint
	{ get
		{
            return p_path.m_endPoint;
		}
	}
	
	public float curveLength
	{
		get
		{
			return p_bezierTraveler.curveLength;
		}
	}

	public Bezier curve
	{
		get
		{
			return p_bezierTraveler.curve;
		}
	}

	public float curveDistance
	{
		get
		{
			return p_bezierTraveler.distance;
		}
	}

	//wraps to end (return excess)
	public float Advance(float distance)
	{
		float left_over = distance;
		while (true)
		{
			// Each overflow restarts the next curve at distance 0 with the excess: at 4 units into
			// a 5-unit curve, advancing 3 moves 2 units into the next curve.
			left_over = p_bezierTraveler.Advance(left_over);
			if( left_over > 0 )
			{
				++p_curve;
				if(p_curve == p_path.m_curves.Length)
				{
					// The bool cast is false for a null or destroyed Unity object.
					if((bool)p_path.m_nextLocal)
					{
						p_curve = p_path.m_NextLocalIndex;
						p_path = p_path.m_nextLocal;
					}
					else
					{
						// With no next path, the traveler stays on the last curve, which keeps its
						// overflowed distance, and hands the excess back.
						--p_curve;
						return left_over;
					}
				}
				p_bezierTraveler = new BezierTraveler(p_path.m_curves[p_curve]);
			}
			else
			{
				return 0;
			}
		}
	}
	
	//with roll over, ret true if anything else..
	public bool JumpToNextCurve()
	{
		float lastCurveLen = p_path.m_curves[p_curve].length;
		
		++p_curve;
		// Returns true only when the chain ends with no next path, and leaves the traveler where
		// it was.
		if(p_curve == p_path.m_curves.Length)
		{
			if((bool)p_path.m_nextLocal)
			{
				p_curve = p_path.m_NextLocalIndex;
				p_path = p_path.m_nextLocal;
				p_bezierTraveler = new BezierTraveler(p_path.m_curves[p_curve]);
				return false;
			}
			else
			{
				--p_curve;
				return true;
			}
		}
		
		p_bezierTraveler = new BezierTraveler(p_path.m_curves[p_curve]);
		return false;
	}

	public bool SameCurve(TrackTraveler other)
	{
		return (p_path == other.p_path) && (p_curve == other.p_curve);
	}
}
