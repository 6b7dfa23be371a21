/*
 * Data-only asset of per-object settings such as gold value, pickup and enemy events and powerup
 * type; it has no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class TrackObject : ScriptableObject
{
	public string m_name;
	public int m_Gold;
	public bool m_IncreasePitch;
	public bool m_IsPowerUp;
	public CollectEvent m_CollectEvent;
	public EnemyEvent m_EnemyEvent;
	public bool m_HurtsOnPickup;
	public int m_RandomRotation;
	public string m_RequiredUpgrade;
	public PickupsEnum m_PowerupType;
}
