/*
 * Two-state switch built on a slider that treats values at or above 0.5 as on. When a drag ends
 * the thumb slides to the nearer end, and setting value snaps it there at once. Both paths go
 * through the _Anim coroutine. It swaps the thumb sprites immediately, hides the decorations while
 * the thumb moves, restores the matching decoration at the end and then fires m_OnChanged.
 */
using UnityEngine;

public class MiderelUIToggle : MonoBehaviour
{
	private const float ANIM_TIME = 0.25f;

	[SerializeField] private UISlider m_Slider;
	[SerializeField] private GameObject m_ActiveThumb;
	[SerializeField] private GameObject m_InactiveThumb;
    [SerializeField] private GameObject m_ActiveDecoration;
    [SerializeField] private GameObject m_InactiveDecoration;

	[Header("- Callbacks -")]
	public EventDelegate m_OnChanged;

	private UIEventListener m_EventListener;
#region Public Values

	public bool value
	{
		get
		{
			if(m_Slider != null)
			{
				return m_Slider.value >= 0.5f;
			}
			return false;
		}
		// Setting value also fires m_OnChanged, because _Anim runs the callback even with zero
		// duration.
		set { StartCoroutine(_Anim(value ? 1f : 0f, 0f)); }
	}

#endregion

#region Monobehaviour Callbacks

	private void Awake()
	{
		if(m_Slider != null)
		{
			m_EventListener = m_Slider.GetComponent<UIEventListener>();
			m_EventListener.onDragEnd += OnValueChange;
		}
	}

#endregion

#region Callbacks

	public void OnValueChange(GameObject lTarget)
	{
		StartCoroutine(_Anim(m_Slider.value >= 0.5f ? 1f : 0f, ANIM_TIME));
	}

#endregion

	private System.Collections.IEnumerator _Anim(float lTargetValue, float lOverTime)
	{
		float lPrevValue = m_Slider.value;
		float lDelta = lTargetValue - lPrevValue;
		// Duration scales with distance: releasing at 0.7 moves 0.3 to the on end in 0.075
		// seconds, and a zero time skips the loop.
		float lTime = lOverTime * Mathf.Abs(lDelta);
		float lElapsed = 0f;

		m_ActiveThumb.SetActive(lTargetValue >= 0.5f);
		m_InactiveThumb.SetActive(lTargetValue < 0.5f);
        if (m_ActiveDecoration != null)
        {
            m_ActiveDecoration.SetActive(false);
        }
        if (m_InactiveDecoration != null)
        {
            m_InactiveDecoration.SetActive(false);
        }

		while(lElapsed < lTime)
		{
			lElapsed += Time.unscaledDeltaTime;
			m_Slider.value = Mathf.Lerp(lPrevValue, lTargetValue, lElapsed / lTime);
			yield return null;
		}

		m_Slider.value = lTargetValue;

        if (m_ActiveDecoration != null)
        {
            m_ActiveDecoration.SetActive(lTargetValue >= 0.5f);
        }
        if (m_InactiveDecoration != null)
        {
            m_InactiveDecoration.SetActive(lTargetValue < 0.5f);
        }

		if(m_OnChanged != null)
		{
			m_OnChanged.Execute();
		}
	}
}
