/*
 * Serializable settings for one scene: its sections and its entry and exit transition pieces, a
 * speed multiplier, music and model set names, sign assets, an upgrade requirement with its
 * message, and its scene and world types.
 */
using System;

[Serializable]
public class Scene
{
	public string m_name;
    public string m_defaultTag;

    public int m_startIndex;

    public float m_playerSpeedMultiplier;

    public string	m_musicName;

    public string	m_modelSet;

    public int		m_num_sections;

    public UnityEngine.Object m_sign;

    public bool		m_ignoreTagCheck;

	public string	m_requiredUpgrade;
	public string	m_requiredUpgradeMessage;

	public Section[]	m_sections;
	public Piece[]		m_inTransition;
	public Piece[]		m_outTransition;

	public UnityEngine.Material	m_signpostMaterial;

	public SceneType	m_sceneType;

	//type of world this is
	public WorldsEnum m_WorldType;

}
