/*
 * Shows a full-screen splash that is either snow or water, chosen by the generator's current
 * world, and replays its alpha fade from the start on each trigger. Trigger uses the singleton
 * instance, or looks up the component on the UI controller's "SplashEffect" panel when Instance is
 * null. Hide just deactivates the object.
 */
using UnityEngine;

public class InGameSplashEffect : SingletonMonoBehaviour<InGameSplashEffect>
{
	TweenAlpha 	m_AlphaTween;
	
	[SerializeField]	GameObject 	m_Snow;
	[SerializeField]	GameObject	m_Water;
	
	public static void Trigger()
	{
		if(Instance != null)
		{
			Instance._InternalTrigger();
		}
		else
		{
			// We want to fail safe and try to find it on the UI manager.
			UIPanel lTargetPanel = SingletonMonoBehaviour<UIController>.Instance.GetPanel("SplashEffect");
			
			if(lTargetPanel != null)
			{
				InGameSplashEffect lSplash = lTargetPanel.GetComponent<InGameSplashEffect>();
				
				if(lSplash != null)
				{
					lSplash._InternalTrigger();
				}				
			}
		}

	}

	void _InternalTrigger()
	{		
		// Only ice_age shows snow; jungle and any other world fall to the water branch.
		switch(SingletonMonoBehaviour<Generator>.Instance.CurrentWorld)
		{
		case WorldsEnum.jungle:
		default:
			m_Snow.SetActive(false);
			m_Water.SetActive(true);
		break;

		case WorldsEnum.ice_age:
			m_Snow.SetActive(true);
			m_Water.SetActive(false);
		break;		
		}

		
		if(m_AlphaTween == null)
		{
			// Cached lazily on the first trigger, from the same GameObject.
			m_AlphaTween = GetComponent<TweenAlpha>();			
		}
		
		// Activated before resetting so the fade restarts from its first frame even when the
		// splash was already showing.
		gameObject.SetActive(true);
		m_AlphaTween.ResetToBeginning();
		m_AlphaTween.PlayForward();
	}	
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
