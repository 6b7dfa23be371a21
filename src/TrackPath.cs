/*
 * Ordered curves with an optional next path entered at m_NextLocalIndex; m_length changes only
 * when RecalculateLength sums the curve lengths.
 */
using UnityEngine;
using System;

[Serializable]
public class TrackPath : ScriptableObject
{
	public Bezier[] m_curves;
	public TrackPath m_nextLocal;
	public int m_NextLocalIndex = 0;
	public Vector3 m_startPoint;
	public Vector3 m_endPoint;
	public float m_length = 0;

	public void RecalculateLength()
	{
		m_length = 0f;
		foreach (Bezier curve in m_curves)
		{
			m_length += curve.length;
		}
	}
}
