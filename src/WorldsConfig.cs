/*
 * Holds the serialized list of enabled worlds and answers membership queries by enum value or by
 * world name.
 */
using System;
using UnityEngine;

[System.Serializable]
public class WorldsConfig
{
	[SerializeField] private WorldsEnum[] m_EnabledWorlds = { WorldsEnum.desert, WorldsEnum.eldorado, WorldsEnum.great_bridge, WorldsEnum.ice_age, WorldsEnum.jungle, WorldsEnum.mine, WorldsEnum.paris, WorldsEnum.summer, WorldsEnum.trainyard };

	public WorldsEnum[] EnabledWorlds
	{
		get { return m_EnabledWorlds; }
	}

	public bool IsWorldEnabled(string lWorld)
	{
		// The name is lowercased and then parsed, so "Paris" maps to paris, while a name matching
		// no member makes Enum.Parse throw.
		return IsWorldEnabled((WorldsEnum)Enum.Parse(typeof(WorldsEnum), lWorld.ToLower()));
	}

	public bool IsWorldEnabled(WorldsEnum lWorld)
	{
		// A null array counts as no worlds enabled.
		if (m_EnabledWorlds != null)
		{
			for (int i = 0; i < m_EnabledWorlds.Length; i++)
			{
				if (m_EnabledWorlds[i] == lWorld)
				{
					return true;
				}
			}
		}
		return false;
	}
}
