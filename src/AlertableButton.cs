/*
 * Shows or hides an alert marker object to match the flag passed to SetAlert.
 */
using UnityEngine;

public class AlertableButton : MonoBehaviour
{
	[SerializeField] private GameObject m_AlertObject;

	private bool m_Alert = false;

	public void SetAlert(bool lAlert)
	{
		m_Alert = lAlert;
		m_AlertObject.SetActive(m_Alert);
	}
}
