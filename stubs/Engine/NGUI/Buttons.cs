// Stand-in for NGUI's buttons, input events, sliders and UICamera (NGUI UI library, not available outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
	public static UIButton current;
	/// <summary>
	/// Nothing in this stub runs onClick or sets current; NGUI's UIButton executes this list on a
	/// click, with current set to the button.
	/// </summary>
	public List<EventDelegate> onClick = new List<EventDelegate>();
}

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public BoolDelegate onPress;
	public VectorDelegate onDrag;
	public VoidDelegate onDragEnd;

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
}

public class UIProgressBar : UIWidgetContainer
{
	float mValue = 1f;
	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UISlider : UIProgressBar { }

public class UICamera : MonoBehaviour
{
	public static Camera mainCamera
	{
		get
		{
			UICamera c = FindObjectOfType<UICamera>();
			return c != null ? c.GetComponent<Camera>() : null;
		}
	}
}
