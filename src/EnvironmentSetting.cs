/*
 * Serializable asset holding one environment look (fog colour and range factors, light colours and
 * a sky model), which EnvironmentController reads.
 */
using UnityEngine;

[System.Serializable]
public class EnvironmentSetting : ScriptableObject
{
	public string m_name;
	public Vector3 m_fogColour;
	public float m_fogStart;
	public float m_fogDistanceMult;

	public Vector3 m_ambientColour;
	public Vector3 m_sunColour;
	public Vector3 m_sunDirection;
	public Vector3 m_trolleyLightColour;

	public Object m_skyModel;
	public string m_dustSprite;
}
