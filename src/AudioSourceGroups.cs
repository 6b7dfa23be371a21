/*
 * The source groups that AudioManager creates AudioSources for.
 */
using UnityEngine;

[System.Serializable]
public class AudioSourceGroups : ScriptableObject
{
	public AudioSourceGroup[] m_AudioSourceGroups;
}
