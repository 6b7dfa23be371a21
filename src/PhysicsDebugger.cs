/*
 * Records capsule casts on components attached to GameObjects so they can be drawn as gizmos.
 * PhysicsDebugger keeps an array of CapsuleCastQuery slots that SetMaxQueries creates under a
 * disabled parent. queryPos and queryCount form a ring over this array, and GetQuery reads that
 * ring from the oldest entry. A CapsuleCastQuery runs Physics.CapsuleCast or CapsuleCastAll
 * itself, stores its inputs, hits and timing, and draws the start capsule, sweep lines, end
 * capsule and hit points. The CapsuleCast and CapsuleCastAll methods on PhysicsDebugger call
 * Physics directly without storing anything.
 */
using UnityEngine;
using System;


[Serializable]
public class CapsuleCastQuery : MonoBehaviour
{
    /// <summary>
    /// Time stamps of the last cast: physics time, wall-clock seconds since startup, and frame
    /// number.
    /// </summary>
    public float fixedTime;
    public float realTime;
    public	int frame;

    public	Vector3 point1;
    public	Vector3 point2;
    public	float radius;
    public	Vector3 direction;

	public	bool hit;
	public	RaycastHit[] hitList;
	public	float distance;
	public	int layerMask;

    public	Color startColor = Color.blue;
    public	Color endColor = Color.green;
	
    public
	bool	Cast (Vector3 pPoint1, Vector3 pPoint2, float pRadius, Vector3 pDirection, out RaycastHit pHitInfo, float pDistance, int pLayerMask)
    {
		hit = Physics.CapsuleCast(pPoint1, pPoint2, pRadius, pDirection, out pHitInfo, pDistance, pLayerMask);
		
		fixedTime = Time.fixedTime;
		realTime = Time.realtimeSinceStartup;
		frame = Time.frameCount;
		
		point1 = pPoint1;
		point2 = pPoint2;
		radius = pRadius;
		direction = pDirection;
		
		// The single hit is wrapped in a one-element array so DrawGizmos can loop over hitList for
		// both cast kinds. On a miss, hit is false and the entry is not drawn.
		hitList = new RaycastHit[1] { pHitInfo };
		distance = pDistance;
		layerMask = pLayerMask;
		
		return hit;
    }
	
    public	RaycastHit[] CastAll (Vector3 pPoint1, Vector3 pPoint2, float pRadius, Vector3 pDirection, float pDistance, int pLayerMask)
    {
		hitList = Physics.CapsuleCastAll(pPoint1, pPoint2, pRadius, pDirection, pDistance, pLayerMask);
		// An empty array counts as no hit.
		hit = (hitList.Length > 0);
		
		fixedTime = Time.fixedTime;
		realTime = Time.realtimeSinceStartup;
		frame = Time.frameCount;
		
		point1 = pPoint1;
		point2 = pPoint2;
		radius = pRadius;
		direction = pDirection;
		
		distance = pDistance;
		layerMask = pLayerMask;
		
		return hitList;
    }
	
    public
	void	OnDrawGizmos ()
    {
        DrawGizmos(false);
    }
	
    public
	void	OnDrawGizmosSelected ()
    {
        DrawGizmos(true);
    }
	
	private
	void	DrawGizmos (bool pSelected)
    {
        Color sCol0 = startColor;
        Color sCol1 = endColor;
        if (hit)
        {
            // A hit overrides the configured colours with dark-to-bright red.
            sCol0 = new Color(0.3f, 0.0f, 0.0f, 1.0f);
            sCol1 = new Color(1.0f, 0.0f, 0.0f, 1.0f);
        }

        Gizmos.color = sCol0;
        PhysicsDebugger.DrawCapsuleGizmo(point1, point2, radius);

        // Draws one segment per radius of travel, with at least one segment. Distance 10 and
        // radius 2 give 5 segments; distance 1 and radius 2 give 1.
        int sLoop = Mathf.Max(1, Mathf.RoundToInt(distance / radius));
        // direction is scaled as given, so a non-unit direction draws a sweep whose length differs
        // from distance.
        Vector3 sDist = direction * distance;
        for (int i = 0; i < sLoop; i++)
        {
            float t0 = (float)i / (float)sLoop;
            float t1 = (float)(i + 1) / (float)sLoop;
            
            // Each segment takes the colour of its far end, so the sweep fades from the start
            // colour to the end colour.
            Gizmos.color = Color.Lerp(sCol0, sCol1, t1);

            Gizmos.DrawLine(point1 + t0 * sDist, point1 + t1 * sDist);
            Gizmos.DrawLine(point2 + t0 * sDist, point2 + t1 * sDist);
        }
        
        Gizmos.color = sCol1;

        // The end capsule is the start capsule moved by the full sweep vector.
        PhysicsDebugger.DrawCapsuleGizmo(point1 + sDist, point2 + sDist, radius);

        
        if (hit)
        {
            Gizmos.color = Color.red;
            for (int i = 0; i < hitList.Length; i++)
            {
                // Each normal is drawn 3 units long, and each hit sphere has half the cast radius.
                Gizmos.DrawRay(hitList[i].point, hitList[i].normal * 3);
                Gizmos.DrawSphere(hitList[i].point, radius / 2);
            }
        }
    }
}

public
class PhysicsDebugger : MonoBehaviour
{
	[HideInInspector]
	public	Transform	_transform;
	
	public	int			maxQueryCount
	{
		get {
			return _maxQueryCount;
		}
	}
	
	/// <summary>
	/// Slot count. It changes only in SetMaxQueries, which keeps it equal to queries.Length for
	/// GetQuery's index arithmetic.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	int _maxQueryCount = 4;
	
	[SerializeField]
	[HideInInspector]
	Transform	activeQueries;
	
	[HideInInspector]
	[SerializeField]
	Transform	inactiveQueries;
	
	/// <summary>
	/// queryPos is the next slot in the ring; queryCount is how many slots hold stored queries, up
	/// to maxQueryCount.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public	int	queryPos = 0;

	[HideInInspector]
	[SerializeField]
	public	int	queryCount = 0;
	
	/// <summary>
	/// Not serialized, so Awake rebuilds it.
	/// </summary>
	CapsuleCastQuery[]	queries;
	
	[Header("~ Settings ~")]
	public	bool	enableHistory = true;
	
	void
	Awake ()
	{
		_transform = transform;
		
		queryPos = 0;
		queryCount = 0;
		
		// Two child containers: stored queries sit under activeQueries, spare slots under
		// inactiveQueries. inactiveQueries is deactivated, so its children draw no gizmos.
		activeQueries = new GameObject("Active Queries").transform;
		activeQueries.parent = _transform;
		
		inactiveQueries = new GameObject("Inactive Queries").transform;
		inactiveQueries.parent = _transform;
		inactiveQueries.gameObject.SetActive(false);
		
		// Starts from an empty array so that SetMaxQueries creates every slot.
		queries = new CapsuleCastQuery[0];
		SetMaxQueries(maxQueryCount);
	}
	
	CapsuleCastQuery GetNextQuery ()
	{
		if (queryPos >= maxQueryCount)
			queryPos = 0;
		if (queryCount < maxQueryCount)
			queryCount++;
		
		queries[queryPos].transform.parent = activeQueries;
		queries[queryPos].name = "Query " + Time.frameCount;
		
		return queries[queryPos++];
	}
	
	public
	CapsuleCastQuery	GetQuery (int pIndex)
	{
		// Index 0 is the oldest stored query. With queryPos 1, queryCount 4 and 4 slots, the sum
		// is -3, and C# % keeps the sign, so the slot count is added first to keep it non-negative.
		return queries[(queryPos - queryCount + pIndex + queries.Length) % queries.Length];
	}
	
	public
	bool	CapsuleCast (Vector3 pPoint1, Vector3 pPoint2, float pRadius, Vector3 pDirection, out RaycastHit pHitInfo, float pDistance, int pLayerMask)
	{
		return Physics.CapsuleCast(pPoint1, pPoint2, pRadius, pDirection, out pHitInfo, pDistance, pLayerMask);
	}
	
	public
	RaycastHit[] CapsuleCastAll (Vector3 pPoint1, Vector3 pPoint2, float pRadius, Vector3 pDirection, float pDistance, int pLayerMask)
	{
		return Physics.CapsuleCastAll(pPoint1, pPoint2, pRadius, pDirection, pDistance, pLayerMask);
	}
	
	public
	void	SetMaxQueries (int pQueries)
	{
		// Shrinking destroys the GameObjects of slots past the new size.
		if (pQueries < queries.Length)
		{
			for (int i = pQueries; i < queries.Length; i++)
			{
				Destroy(queries[i].gameObject);
				queries[i] = null;
			}
		}
		
		CapsuleCastQuery[] newQueries = new CapsuleCastQuery[pQueries];
		
		// Growing creates new slot objects from the old length upward.
		for (int i = queries.Length; i < newQueries.Length; i++)
		{
			newQueries[i] = new GameObject().AddComponent<CapsuleCastQuery>();
		}
		
		// Surviving old slots are copied over, and every slot is parked under inactiveQueries.
		// Resizing therefore drops all stored queries, and the ring counters are reset to match.
		for (int i = 0; i < pQueries; i++)
		{
			if (i < queries.Length)
			{
				newQueries[i] = queries[i];
			}
			
			newQueries[i].transform.parent = inactiveQueries;
		}
		
		queries = newQueries;
		_maxQueryCount = pQueries;
		queryPos = 0;
		queryCount = 0;
	}
	
	public
	void	ClearQueries ()
	{
		// Slot objects are kept for reuse; only their parent and the ring counters change.
		for (int i = 0; i < queries.Length; i++)
		{
			queries[i].transform.parent = inactiveQueries;
		}
		queryPos = 0;
		queryCount = 0;
	}
	
	public static
	void	DrawCapsuleGizmo (Vector3 point1, Vector3 point2, float radius)
	{
		// Two wire spheres joined by one line between their centres.
		Gizmos.DrawWireSphere(point1, radius);
		Gizmos.DrawWireSphere(point2, radius);
		
		Gizmos.DrawLine(point1, point2);
	}
	
	#region (Debug) Test Code
	
	public	void	TestCast ()
	{
		Debug.LogError("TEST not defined in code");
	}
	
	#endregion
}
