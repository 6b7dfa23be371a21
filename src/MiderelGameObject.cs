using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MiderelGameObject : ScriptableObject
{
    //Path to scene name file
    public string m_name;
    //Which scene mesh is active
    public Object m_Model;

    //List of billboard sprite prefabs
    public BillboardSprite[] m_BillboardSprites;


    //How close does a crystal and player need to be to collide
    public float m_CollisionRadius;
    //Used controlling hang and jump obstacles
    public int m_HeightMask;


    //What sound plays on getting crystal
    public AudioCue m_EndSound;
    //What effect is instanstated at end of level on crystal getting
    public Object m_EndEffect;
    //What scale is the end effect
    public float m_EndEffectScale;
    //Where is the end effect placed relative to object
    public EndEffectPlacement m_EndEffectPlacement;


    //Does the object flip when it reaches the edge of the track
    public bool m_FlipOnEdges;
    //Can the player avoid the objec by tilting
    public bool m_CanAvoidByTilt;
    //When spawn randomly flips the object scale on x
    public bool m_RandomFlip;
    //Scene to cut to on hitting enemy
    public Object m_DeathScene;
    /// <summary>
    /// Kind of death played when this object kills the player.
    /// </summary>
    public DeathType m_deathType;
    
    /// <summary>
    /// Placement rules for this object on the track.
    /// </summary>
    public TrackObject m_ObjectRules;
    //Animation object to use when not null this is the path to a prefab
    public string m_Animation;
    //Display a attached text string
    public string m_Text;
    //when showing sprites carve out
    public bool m_replaceIcicle;

    /// <summary>
    /// Starting pool size; zero still works, the first pop grows it by 16.
    /// </summary>
    [SerializeField]    private int p_PoolSize;
    /// <summary>
    /// Not serialized, so the pool is rebuilt each run through InitPool.
    /// </summary>
    [System.NonSerialized]    private MiderelObjectPool p_Pool;

    public MiderelObjectPool pool { 
        get 
        { 
            return p_Pool; 
        } 
    }
    /// <summary>
    /// Builds the pool only once; pool stays null until this is called.
    /// </summary>
    public void InitPool()
    {
        if (p_Pool == null)
            p_Pool = new MiderelObjectPool(p_PoolSize, this);
    }
}

/// <summary>
/// Settings for one billboard sprite drawn with the object.
/// </summary>
[System.Serializable]
public class BillboardSprite
{
    public string m_name;
    public Object m_AnimPrefab;
    public Vector3 m_Offset;
    public float m_Scale;
    public int m_RandomStart;
    public int m_RandomRotation;
    public int m_Static;
    public int m_BillboardFlat;
}
