/*
 * Once a second while enabled, asks MiderelAdverts whether the configured ad sector is available,
 * then shows the target objects if it is and hides them if it is not. Null entries are skipped,
 * and nothing is toggled while the adverts instance is null.
 */
using System.Collections;
using UnityEngine;

public class DisableWithoutSector : MonoBehaviour
{
	[SerializeField]
	private MiderelAdverts.AdSector	m_Sector;
	
	[SerializeField]
	private GameObject[]			m_TargetObjects;
	
	private void OnEnable()
	{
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
			if (MiderelAdverts.Instance != null)
			{
				if (MiderelAdverts.Instance.IsAdSectorAvailable(m_Sector) == true)
				{
					for (int Loop = 0; Loop < m_TargetObjects.Length; Loop++)
					{
						// activeInHierarchy is also false when a parent is inactive, so
						// SetActive(true) can be called again on an object whose own flag is
						// already on.
						if (m_TargetObjects[Loop] != null && m_TargetObjects[Loop].activeInHierarchy == false)
						{
							m_TargetObjects[Loop].SetActive(true);
						}
					}
				}
				else
				{
					for (int Loop = 0; Loop < m_TargetObjects.Length; Loop++)
					{
						if (m_TargetObjects[Loop] != null && m_TargetObjects[Loop].activeInHierarchy == true)
						{
							m_TargetObjects[Loop].SetActive(false);
						}
					}
				}
			}
			
			yield return new WaitForSeconds(1.0f);
			
		}
	}
}
