/*
 * Serializable pair of a Vector3 position and a Quaternion rotation.
 */
using UnityEngine;

[System.Serializable]
public class Exit 
{
	public Vector3		m_position;
	public Quaternion	m_rotation;
}
