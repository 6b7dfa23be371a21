/*
 * Asset holding a track piece's settings, exits and paths, with a lookup of a path's index and
 * editor gizmo drawing of its layout.
 */
using UnityEngine;
using System;

[Serializable]
public class Track : ScriptableObject
{
	public string m_name;
	public string m_modelString;
	public UnityEngine.Object m_model;
	public UnityEngine.Object m_overlay;
	public EnvironmentSetting m_enviromnet;
	public string m_inTag;
	public string m_outTag;
	public MiderelGameObject m_trainType;
	public MiderelGameObject m_barrierHigh;
	public MiderelGameObject m_barrierLow;
	public MiderelGameObject m_sack;
	public MiderelGameObject m_barrier;
	public MiderelGameObject m_blockade;
	public MiderelGameObject m_puddle;
	public MiderelGameObject m_support;
	public Vector3 m_offset;
	public Exit[] m_exits;
	public TrackPath[] m_paths;
	public bool fixedScanDirection = false;
	public bool fixedCameraDirection = true;
	public bool disableForwardJumping = false;

	public int GetTrackIndex( TrackPath lTrackPath )
	{
		// Matches by reference and returns -1 when the path is not in m_paths, which SceneTraveler
		// treats as no known track.
		for( int i = 0; i < m_paths.Length; ++i )
		{
			if( m_paths[i] == lTrackPath )
			{
				return i;
			}
		}
		return -1;
	}

	public void DrawGizmos(Vector3 position, Quaternion rotation)
	{
		// Setting Gizmos.matrix makes everything drawn below, including each Bezier's DrawGizmo,
		// appear in the piece's local space at unit scale.
		Gizmos.matrix = Matrix4x4.TRS( position, rotation, Vector3.one );

		// Axis markers: a yellow cube at the origin, with green up, blue back and red left, each
		// two units long.
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(Vector3.zero, Vector3.one * 0.5f);

		Gizmos.color = Color.green;
		Gizmos.DrawLine(Vector3.zero, Vector3.up * 2);
		Gizmos.DrawWireCube(Vector3.up * 2, Vector3.one * 0.3f);

		Gizmos.color = Color.blue;
		Gizmos.DrawLine(Vector3.zero, Vector3.back * 2);
		Gizmos.DrawWireCube(Vector3.back * 2, Vector3.one * 0.3f);

		Gizmos.color = Color.red;
		Gizmos.DrawLine(Vector3.zero, Vector3.left * 2);
		Gizmos.DrawWireCube(Vector3.left * 2, Vector3.one * 0.3f);


		int color_index = 0;
		Color[] colors = { Color.red, Color.green, Color.blue, Color.yellow, Color.magenta, Color.gray };
		
		foreach( TrackPath p in m_paths )
		{
			// Paths past the sixth all reuse gray.
			color_index = Mathf.Min( colors.Length - 1, color_index );
			Gizmos.color = colors[color_index];

			if (p != null)
			{
				foreach (Bezier b in p.m_curves)
				{
					b.DrawGizmo();
				}
				Gizmos.DrawWireCube(p.m_startPoint, Vector3.one * 0.5f);

				// A solid cube marks a path end with no next local path; a sphere marks one that
				// continues.
				if(p.m_nextLocal == null)
				{
					Gizmos.DrawCube(p.m_endPoint, Vector3.one * 0.25f);
				}
				else
				{
					Gizmos.DrawSphere(p.m_endPoint, 0.25f);
				}
			}

			color_index++;
		}
	}
}
