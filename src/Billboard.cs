/*
 * Turns sprite groups to face the camera and sets their draw order from their depth. SpriteData
 * keeps each sprite's authored sortingOrder as an offset. Each LateUpdate, Billboard copies the
 * camera rotation that BillboardController publishes and gives every child sprite the same base
 * depth plus its own offset.
 */
using UnityEngine;

[System.Serializable]
public class SpriteData
{
    [SerializeField] private int p_LocalDepth;
    [SerializeField] private SpriteRenderer p_SpriteRender;

    public SpriteData( SpriteRenderer spriteRender )
    {
        p_SpriteRender = spriteRender;
        p_LocalDepth = spriteRender.sortingOrder;
    }
    
    public void Sort( int depth )
    {
        p_SpriteRender.sortingOrder = depth + p_LocalDepth;
    }
}

public class Billboard : MonoBehaviour
{
    private SpriteData[] p_Sprites;

    public bool m_randomRotation;
    public static Quaternion s_Direction;
    public static Vector3 s_CameraPosition;
    public static Vector3 s_CameraView;
    public float m_rotation;

    protected Transform m_Transform;

    private void Awake()
    {
        m_Transform = transform;

        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
        p_Sprites = new SpriteData[sprites.Length];
        for (int index = 0; index < sprites.Length; index++)
        {
            p_Sprites[index] = new SpriteData(sprites[index]);
        }

        // This angle is used only when m_randomRotation is set.
        m_rotation = Random.Range(0f, 360f);
    }

    private void LateUpdate()
    {
        m_Transform.rotation = s_Direction;
        if (m_randomRotation)
            m_Transform.Rotate(s_CameraView, m_rotation);

        Vector3 distanceVector = m_Transform.position - s_CameraPosition;
        // The distance along the camera's view is scaled by 100. An object 5 units ahead gets 500
        // and a depth of 32267, and a sprite with offset 2 gets 32269. Nearer objects get higher
        // orders, and distances within 0.01 unit share a depth.
        float distance = Vector3.Dot( distanceVector, s_CameraView) * 100;
        
        int depth = 32767 - (int)distance;

        for( int index = 0; index < p_Sprites.Length; index++ )
        {
            p_Sprites[index].Sort(depth);
        }
    }
}
