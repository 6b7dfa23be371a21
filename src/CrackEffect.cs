/*
 * Shows a crack overlay: Trigger uses the singleton instance when it exists, or otherwise the
 * CrackEffect component on the UI panel named "CrackEffect", and either way activates that object
 * and replays its alpha tween from the start.
 */
using UnityEngine;

public class CrackEffect : SingletonMonoBehaviour<CrackEffect>
{
	private TweenAlpha m_AlphaTween;

	public static void Trigger()
	{
		if (Instance != null)
		{
			Instance._InternalTrigger();
		}
		else
		{
			UIPanel lPanel = UIController.Instance.GetPanel("CrackEffect");
			
			if (lPanel != null)
			{
				CrackEffect lCrack = lPanel.GetComponent<CrackEffect>();
				
				if (lCrack != null)
				{
					lCrack._InternalTrigger();
				}
			}
		}
	}
	
	private void _InternalTrigger()
	{
		if (m_AlphaTween == null)
		{
			m_AlphaTween = GetComponent<TweenAlpha>();
		}
		
		// Activation comes before the tween restart; Hide only deactivates the object and leaves
		// the tween where it stopped.
		this.gameObject.SetActive(true);
		m_AlphaTween.ResetToBeginning();
		m_AlphaTween.PlayForward();
	}
	
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
}
