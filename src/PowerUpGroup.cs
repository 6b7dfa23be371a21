/*
 * Holds an array of power-up game objects as a ScriptableObject asset.
 */
using UnityEngine;

[System.Serializable]
public class PowerUpGroup : ScriptableObject 
{
    public MiderelGameObject[] m_Powerups;
}
