/*
 * Fills a daily challenge slot with day and reward text and shows either the collected or the
 * uncollected sprite, never both.
 */
using UnityEngine;

public class DailyChallengeDisplay : MonoBehaviour
{
	[SerializeField] private UILabel m_DayLabel;
	[SerializeField] private UILabel m_RewardLabel;

	[SerializeField] private GameObject m_CollectedSprite;
	[SerializeField] private GameObject m_UncollectedSprite;

	public void SetDisplay(string lDay, string lReward, bool lCollected)
	{
		m_DayLabel.text = lDay;
		m_RewardLabel.text = lReward;

		m_CollectedSprite.SetActive(lCollected);
		m_UncollectedSprite.SetActive(!lCollected);
	}
}
