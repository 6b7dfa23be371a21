/*
 * Click handler that closes the death panel through DeathPanel's static Hide.
 */
using UnityEngine;

public class DeathAnimClicker : MonoBehaviour
{
	public void ClickedOn()
	{
		DeathPanel.Hide();
	}
}
