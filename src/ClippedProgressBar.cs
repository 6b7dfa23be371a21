/*
 * Progress bar that reveals a fill by moving the right edge of a clipping panel anchored to its
 * widget. SetValue records a target and an optional duration. Update then moves the displayed
 * value toward that target each frame on unscaled time, so it keeps animating while the game is
 * paused. _UpdateFill turns the displayed value into a right-edge offset and rebuilds the panel.
 * Because the component runs in edit mode, editing m_Value in the inspector also redraws the bar.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class ClippedProgressBar : MonoBehaviour {
	public const float DEFAULT_ANIM_TIME = 1.5f;

	[SerializeField] private UIPanel m_ClippingPanel;
	[SerializeField] private UIPanel m_NonClippingPanel;

	[Range(0f, 1f)]
	[SerializeField] private float m_Value;
	
	private float m_AnimationDuration;
	private float m_AnimationTime;
	/// <summary>
	/// Start point of the current animation, taken from the drawn value so a new animation
	/// continues from where the last one stopped.
	/// </summary>
	private float m_PreAnimationValue;
	/// <summary>
	/// Value currently drawn; it trails m_Value while an animation runs.
	/// </summary>
	private float m_RealValue;

	private UIWidget m_Widget;
	private bool m_NeedUpdate;

	public float value {
		get { return m_RealValue; }
		set { SetValue(value); }
	}

	public bool IsAnimating
	{
		get
		{ 
			// A zero duration means an instant change, which never counts as animating.
			if(m_AnimationDuration == 0)
			{ return false; }
			return m_AnimationTime < m_AnimationDuration;
		}
	}

	private UIWidget Widget
	{
		get
		{
			if(m_Widget == null)
			{
				m_Widget = GetComponent<UIWidget>();
			}
			return m_Widget;
		}
	}

	private void Awake()
	{
		Init();
	}

	private void Update()
	{
		if (m_Value != m_RealValue || m_NeedUpdate) {

			if(m_AnimationDuration > 0)
			{
				m_AnimationTime += Time.unscaledDeltaTime;
				if(m_AnimationTime > m_AnimationDuration)
				{
					m_AnimationTime = m_AnimationDuration;
				}
				// Example: going from 0.2 to 0.8 over 2 seconds, the drawn value is 0.5 after 1
				// second; time is clamped so the last frame lands exactly on the target.
				m_RealValue = Mathf.Lerp(m_PreAnimationValue, m_Value, m_AnimationTime / m_AnimationDuration);
			}
			else
			{
				m_RealValue = m_Value;
			}

            _UpdateFill();
		}
	}

    public void SetDepth(int lDepth)
    {
        m_ClippingPanel.depth = lDepth;
        if (m_NonClippingPanel != null)
        {
            // The non-clipping panel is kept one depth above the clipped one.
            m_NonClippingPanel.depth = lDepth+1;
        }
    }

	private void Init()
    {
        if (m_ClippingPanel != null)
        {
            m_ClippingPanel.clipping = UIDrawCall.Clipping.SoftClip;
            m_ClippingPanel.clipSoftness = Vector2.zero;
            m_ClippingPanel.SetAnchor(Widget.gameObject);
        }
    }

	private void _UpdateFill()
	{
		// Apply progress to the rect
		if(Widget != null && m_ClippingPanel != null)
		{
            // Negative right offset in pixels: a width of 200 at value 0.25 gives -150, pulling
            // the clip edge 150 pixels left so a quarter of the widget shows.
            float lRight = Widget.width * -(1f - m_RealValue);

            m_ClippingPanel.SetAnchor(Widget.gameObject, 0, 0, (int)lRight, 0);
            m_ClippingPanel.Refresh();
            m_ClippingPanel.SetDirty();
            m_ClippingPanel.RebuildAllDrawCalls();
            m_ClippingPanel.Update();
        }

		m_NeedUpdate = false;
	}

	public void ForceAnimationEnd()
	{
		m_AnimationDuration = 0f;
		m_AnimationTime = 0f;
		m_RealValue = m_Value;
		_UpdateFill();
	}

	public void SetValue(float lValue, float lOverTime = 0)
	{
		// Setting zero with no duration is a full reset that also drops any animation in progress.
		if(lValue == 0f && lOverTime == 0f)
		{
			m_PreAnimationValue = 0f;
			m_AnimationDuration = 0f;
			m_RealValue = 0f;
			m_AnimationTime = 0f;
			m_Value = 0f;
			m_NeedUpdate = false;
			_UpdateFill();
		}
		else
		{
			// Any other call starts from the drawn value, so changing the target mid-animation
			// does not jump.
			m_PreAnimationValue = m_RealValue;
			m_AnimationDuration = lOverTime;
			m_AnimationTime = 0f;
			// Targets are clamped to 0..1, so 1.4 fills the bar completely.
			m_Value = Mathf.Clamp01(lValue);
			m_NeedUpdate = true;
			_UpdateFill();
		}
	}
}
