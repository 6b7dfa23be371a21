/*
 * Rolls this transform about its local X axis at TrolleyState.Speed times 32 degrees per second.
 */
using UnityEngine;

public class RockRoller : MonoBehaviour 
{
	Transform 	m_Transform;
	float	m_SpeedScale	= 32f;
	
	void Awake()
	{
		m_Transform = transform;
	}
	
	void Update()
	{
		m_Transform.Rotate(Vector3.right, TrolleyState.Speed * Time.deltaTime * m_SpeedScale, Space.Self);
	}
}
