using UnityEngine;

public class ResetTweenOnEnable : MonoBehaviour
{
	[SerializeField]
	private bool			m_ResetAll;
	
	private UITweener[]		m_Tweeners;
	
	/// <summary>
	/// Tweeners are cached on first enable. Only the first one found is replayed unless m_ResetAll
	/// is set.
	/// </summary>
	private void OnEnable()
	{
		if (m_Tweeners == null || m_Tweeners.Length == 0)
		{
			m_Tweeners = GetComponents<UITweener>();
		}
		
		if(m_Tweeners != null && m_Tweeners.Length > 0)
		{
			for (int Loop = 0; Loop < (m_ResetAll == true ? m_Tweeners.Length : 1); Loop++)
			{
				m_Tweeners[Loop].ResetToBeginning();
				m_Tweeners[Loop].PlayForward();
			}
		}
	}
}
