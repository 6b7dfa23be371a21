/*
 * Settings for a pool of sources that AudioManager fills at start.
 */
using UnityEngine;

[System.Serializable]
public class AudioSourceGroup : ScriptableObject
{
	public string			m_name;
	public int				m_MaxSimultaneousSounds;
	public bool				m_SoundsAreInterruptible = false;
	public AudioSource[]	m_Sources;
}
