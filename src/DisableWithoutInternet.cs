/*
 * Once a second while enabled, reads GameController's HasInternet and activates every listed
 * object when it is true or deactivates them when it is false, skipping null entries; nothing
 * changes while the GameController instance is null.
 */
using System.Collections;
using UnityEngine;

public class DisableWithoutInternet : MonoBehaviour
{
	[SerializeField]
	private GameObject[]	m_DisableObjects;
	
	private void OnEnable()
	{
		// The coroutine is started by name so that OnDisable can stop it by the same name, and
		// each re-enable starts a fresh loop.
		StartCoroutine("_Tick");
	}
	
	private void OnDisable()
	{
		StopCoroutine("_Tick");
	}
	
	private IEnumerator _Tick()
	{
		while(true)
		{
			if (GameController.Instance != null)
			{
				bool lInternet = GameController.Instance.HasInternet;
				
				if (lInternet == true)
				{
					_ConnectionUp();
				}
				else
				{
					_ConnectionDown();
				}
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	private void _ConnectionDown()
	{
		for (int Loop = 0; Loop < m_DisableObjects.Length; Loop++)
		{
			if (m_DisableObjects[Loop] != null)
			{
				m_DisableObjects[Loop].SetActive(false);
			}
		}
	}
	
	private void _ConnectionUp()
	{
		for (int Loop = 0; Loop < m_DisableObjects.Length; Loop++)
		{
			if (m_DisableObjects[Loop] != null)
			{
				m_DisableObjects[Loop].SetActive(true);
			}
		}
	}
}
