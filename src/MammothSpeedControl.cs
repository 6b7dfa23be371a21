/*
 * Each frame sets the Base Stack animation speed to the trolley speed times 0.1; a trolley speed
 * of 20 plays it at 2x.
 */
using UnityEngine;

public class MammothSpeedControl : MonoBehaviour
{
    private Transform m_Transform;
    private Animation m_Anim;
    private float m_AnimSpeedScale = 0.1f;

    private void Awake()
    {
        this.m_Transform = base.transform;
        this.m_Anim = base.GetComponent<Animation>();
    }

    private void Update()
    {
        this.m_Anim["Base Stack"].speed = TrolleyState.Speed * this.m_AnimSpeedScale;
    }
}
