/*
 * ScriptableObject asset pairing a name with a float challenge value.
 */
using UnityEngine;

[System.Serializable]
public class Challenge : ScriptableObject
{
	public string m_name;
	public float m_challenge;
}
