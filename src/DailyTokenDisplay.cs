/*
 * Shows the token icon for a collected daily challenge, choosing the car variant when the user has
 * car icons enabled.
 */
using UnityEngine;

public class DailyTokenDisplay : MonoBehaviour
{
	[SerializeField]
	[Header("- Child Tokens -")]
	private GameObject m_Rit;
	[SerializeField] private GameObject m_Rat;
	[SerializeField] private GameObject m_Rut;

	[SerializeField]
	[Header("- Car Alternatives -")]
	private GameObject m_RitCar;
	[SerializeField] private GameObject m_RatCar;
	[SerializeField] private GameObject m_RutCar;

	public void SetDisplay(DailyChallenge.TokenType lToken, bool lCollected)
	{
		// All six icons are hidden first, so an uncollected token, or a token type without a case
		// below, shows nothing.
		m_Rit.SetActive(false);
		m_Rat.SetActive(false);
		m_Rut.SetActive(false);
		m_RitCar.SetActive(false);
		m_RatCar.SetActive(false);
		m_RutCar.SetActive(false);

		if(lCollected)
		{
			switch(lToken)
			{
				case DailyChallenge.TokenType.Rit:
					// The user setting is read on each call, so calling SetDisplay again picks up
					// a change of icon style.
					if(User.Instance.UsingCarIcons)
					{
						m_RitCar.SetActive(true);
					}
					else
					{
						m_Rit.SetActive(true);	
					}
					break;
				case DailyChallenge.TokenType.Rat:
					if(User.Instance.UsingCarIcons)
					{
						m_RatCar.SetActive(true);
					}
					else
					{
						m_Rat.SetActive(true);
					}
					break;
				case DailyChallenge.TokenType.Rut:
					if(User.Instance.UsingCarIcons)
					{
						m_RutCar.SetActive(true);
					}
					else
					{
						m_Rut.SetActive(true);
					}
					break;
			}
		}
	}
}
