/*
 * Moves a point along tracks that span linked map pieces. It keeps a piece plus a TrackTraveler in
 * that piece's local space and converts to world space with the piece's position and rotation.
 * Advance and p_DistanceTo cross from piece to piece by matching a path's end point against path
 * start points in each exit's next piece. A null piece marks a traveler that ran off connected
 * track.
 */
using UnityEngine;
using System.Collections.Generic;

public struct SceneTraveler
{
	private MapPiece p_mapPiece;
	private TrackTraveler p_trackTraveler;
	
	public SceneTraveler(MapPiece mapPiece)
	{
		p_mapPiece = mapPiece;

		int length = p_mapPiece.piece.m_name.m_paths.Length;
		p_trackTraveler = new TrackTraveler();
		// Each non-null path overwrites the traveler, so the last non-null path wins; with none,
		// the traveler stays default.
		for( int i = 0; i < length; ++i )
		{
			if( p_mapPiece.piece.m_name.m_paths[i] == null ) continue;
			p_trackTraveler = new TrackTraveler(p_mapPiece.piece.m_name.m_paths[i]);
		}
	}

	public SceneTraveler(MapPiece mapPiece, int track)
	{
		p_mapPiece = mapPiece;
		p_trackTraveler = new TrackTraveler(p_mapPiece.piece.m_name.m_paths[track]);
	}

	public SceneTraveler(MapPiece mapPiece, int track, int curve, float t)
	{
		p_mapPiece = mapPiece;
		p_trackTraveler = new TrackTraveler(p_mapPiece.piece.m_name.m_paths[track], curve, t);
	}

	public Vector3 position
	{ get
		{
			return p_mapPiece.position + p_mapPiece.rotation * p_trackTraveler.position;
		}
	}

	public Vector3 tangent
	{
		get
		{
			return p_mapPiece.rotation * p_trackTraveler.tangent;
		}
	}

	public Vector3 tangentNormalized
	{
		get
		{
			return p_mapPiece.rotation * p_trackTraveler.tangentNormalized;
		}
	}

	public Quaternion rotation
	{
		get
		{
			return Quaternion.LookRotation(tangent, Vector3.up);
		}
	}

    public Quaternion cameraRotation 
    {
        get 
        {
            if (p_mapPiece == null) return rotation;
            if (p_mapPiece.piece.m_name.fixedCameraDirection)
            {
                // With a fixed camera direction, the camera faces the piece's rotation turned 180
                // degrees about up and ignores the curve's tangent.
                return Quaternion.AngleAxis(180f, Vector3.up) * p_mapPiece.rotation;
            }
            else
            {
                return rotation;
            }
        }
    }

	public Vector3 localPosition
	{ get
		{
			return p_trackTraveler.position;
		}
	}
	
	public Vector3 localTangent
	{ get
		{
			return p_trackTraveler.tangent;
		}
	}

	public Vector3 localScanTangent
	{
		get
		{
			if( p_mapPiece == null ) return localTangent;
			if (p_mapPiece.piece.m_name.fixedScanDirection)
			{
				// A fixed scan direction scans along piece-local back, whatever the curve does.
				return Vector3.back;
			}
			else
			{
				return localTangent;
			}
		}
	}

	public MapPiece current
	{ get
		{
			return p_mapPiece;
		}
	}

	public bool IsValid
	{
		get
		{
			return p_mapPiece != null;
		}
	}

	/// <summary>
	/// Shared by all travelers and cleared at the start of each ProjectOntoPrimaryCurve call, so
	/// its contents describe only the latest call.
	/// </summary>
	private static List<SceneTraveler> ps_ScanResults = null;

	//end position may be invalid if demand walks the traveler over the end of the overarching curve
	public float Advance(float distance)
	{
		float left_over = distance;
		while (true)
		{
			left_over = p_trackTraveler.Advance(left_over);
			if( left_over > 0 )//jump to next curve
			{
				bool found = false;
				for (int i = 0; i < p_mapPiece.numExits; ++i)
				{
					Exit exit = p_mapPiece.piece.m_name.m_exits[i];
					// The end point is moved into the exit's local frame to compare it with start
					// points in the next piece's space.
					Vector3 testpoint = Quaternion.Inverse(exit.m_rotation) * (p_trackTraveler.endPoint - exit.m_position);
					MapPiece nextPiece = p_mapPiece.GetNext(i);
					int length = nextPiece.piece.m_name.m_paths.Length;
					for( int k = 0; k < length; ++k )
					{
						TrackPath newTrackPath = nextPiece.piece.m_name.m_paths[k];
						if( newTrackPath == null ) continue;
						Vector3 diff = (newTrackPath.m_startPoint - testpoint);
						// A start within 0.5 units (squared 0.25) counts as connected; the first
						// match in exit-then-path order is taken.
						if(diff.sqrMagnitude < 0.25f)
						{
							p_mapPiece = nextPiece;
							p_trackTraveler = new TrackTraveler(newTrackPath);
							found = true;
							break;
						}
					}

					if(found)
						break;
				}

				if (!found)
				{
					// With no connection the traveler becomes invalid, and the unused distance is
					// returned.
					p_mapPiece = null;
					return left_over;
				}
			}
			else//should always hit next and not <0
			{
				return 0;
			}
		}
	}

	public float DistanceTo(SceneTraveler target, float maxDistance = float.MaxValue)
	{
		// p_DistanceTo moves the traveler it runs on, so it runs on a copy and leaves this one in
		// place.
		SceneTraveler a = this;
		return a.p_DistanceTo(target, maxDistance);
	}
	
	public float DistanceBetween(SceneTraveler target, float maxDistance = float.MaxValue)
	{
        // A NaN forward result means the target is not ahead within maxDistance, so the search
        // runs from the target back to this traveler and the result is negated.
        float distance = DistanceTo(target, maxDistance);
        if (float.IsNaN(distance))
        {
            distance = target.DistanceTo(this, float.MaxValue);
            if (distance == float.NaN) return float.NaN;
            return -distance;
        }
        else
        {
            return distance;
        }
	}
	
	private float p_DistanceTo(SceneTraveler target, float maxDistance = float.MaxValue)
	{
		if(p_mapPiece == null)
		{
			return float.NaN;
		}

		MapPiece saveTrack = target.current;
		// Worked case: starting 3 units into a 10-unit curve, with the target 4 units into the
		// next curve, distance becomes 10 after one step and the result is 10 + 4 - 3 = 11.
		float curveDistance = p_trackTraveler.curveDistance;

		float distance = 0;
		
		while (true)
		{
			if (p_SameCurve(target))
			{
				float test_distance = distance + target.p_trackTraveler.curveDistance - curveDistance;
				// A target behind on the same curve gives a negative value, which is reported as
				// NaN.
				return (test_distance < 0) ? float.NaN : test_distance;
			}
			else
			{
				distance += p_trackTraveler.curveLength;
				if (distance > maxDistance)
				{
					return float.NaN;
				}
				
				if (p_trackTraveler.JumpToNextCurve())
				{
					// Reaching the end of a path chain while still on the target's piece means the
					// target is not ahead on this chain.
					if (p_mapPiece == saveTrack)
					{
						return float.NaN;
					}

					bool found = false;
					for (int i = 0; i < p_mapPiece.numExits; ++i)
					{
						Exit exit = p_mapPiece.piece.m_name.m_exits[i];
						Vector3 testpoint = Quaternion.Inverse(exit.m_rotation) * (p_trackTraveler.endPoint - exit.m_position);
						MapPiece nextPiece = p_mapPiece.GetNext(i);
						int length = nextPiece.piece.m_name.m_paths.Length;
						for( int k = 0; k < length; ++k )
						{
							TrackPath newTrackPath = nextPiece.piece.m_name.m_paths[k];
							if( newTrackPath == null ) continue;
							Vector3 diff = (newTrackPath.m_startPoint - testpoint);
							if(diff.sqrMagnitude < 0.25f)
							{
								p_mapPiece = nextPiece;
								p_trackTraveler = new TrackTraveler(newTrackPath);
								found = true;
								break;
							}
						}

						if(found)
							break;
					}

					if (!found)
					{
						p_mapPiece = null;
						return float.NaN;//is a failure to reach the target
					}
				}
			}
		}
	}
	
	private bool p_SameCurve(SceneTraveler other)
	{
		if (p_mapPiece == other.p_mapPiece)
			return p_trackTraveler.SameCurve(other.p_trackTraveler);
		else
			return false;
	}

    public bool OnSameTrack(SceneTraveler lOther)
    {
        return lOther.GetTrackIndex() == GetTrackIndex();
    }

    public int GetTrackIndex()
    {
        return current.GetTrackIndex(p_trackTraveler.Path);
    }

	public SceneTraveler ProjectOntoPrimaryCurve()
	{
		if (ps_ScanResults == null)
		{
			ps_ScanResults = new List<SceneTraveler>();
		}
		else
		{
			ps_ScanResults.Clear();
		}
		
		current.ScanPlaneIntersectionPoints(
			localPosition, 
			localScanTangent, 
			ps_ScanResults
			);

		int closestResultIndex = -1;
		int curTrackIndex = -1;
		int testingTrackIndex = -1;
		SceneTraveler closestSceneTraveler = this;

		// The first result with a known track index is kept; a later result on track 1 or 3 is
		// taken at once, and otherwise a lower index replaces it. Indices 2, 0, 3 in that order
		// pick 0, then stop on 3.
		for( int i = 0; i < ps_ScanResults.Count; ++i )
		{
			testingTrackIndex = ps_ScanResults[i].GetTrackIndex();
			if( testingTrackIndex == -1 ) continue;
			if( closestResultIndex == -1 )
			{
				closestResultIndex = i;
				curTrackIndex = testingTrackIndex;
			}
			else
			{
				if(testingTrackIndex == 1)//right
				{
					closestResultIndex = i;
					break;
				}
				else if( testingTrackIndex == 3)//far right
				{
					closestResultIndex = i;
					break;
				}
				else if( testingTrackIndex < curTrackIndex )
				{
					closestResultIndex = i;
					curTrackIndex = testingTrackIndex;
				}
			}
		}

		// With no result on a known track, this traveler is returned unchanged.
		if (closestResultIndex != -1)
		{
			closestSceneTraveler = ps_ScanResults[closestResultIndex];
		}

		return closestSceneTraveler;
	}
}
