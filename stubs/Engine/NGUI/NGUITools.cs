// Stand-in for NGUI's helpers NGUITools, NGUIMath and RealTime (NGUI UI library, not available outside Unity).
using UnityEngine;

public static class NGUITools
{
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go.AddComponent<T>();
	}

	public static void DestroyChildren(this Transform t)
	{
		for (int i = t.childCount - 1; i >= 0; i--)
		{
			GameObject go = t.GetChild(i).gameObject;
			Object.Destroy(go);
			go.transform.parent = null;
		}
	}
}

public static class NGUIMath
{
	// Box around the active widgets under t (rectangles centred on their positions), in t's local space.
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		UIWidget[] ws = t.GetComponentsInChildren<UIWidget>(false);
		if (ws.Length == 0) return new Bounds();
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
		for (int i = 0; i < ws.Length; i++)
		{
			Vector3 p = t.InverseTransformPoint(ws[i].transform.position);
			float w = ws[i].width * 0.5f, h = ws[i].height * 0.5f;
			min = new Vector3(Mathf.Min(min.x, p.x - w), Mathf.Min(min.y, p.y - h), Mathf.Min(min.z, p.z));
			max = new Vector3(Mathf.Max(max.x, p.x + w), Mathf.Max(max.y, p.y + h), Mathf.Max(max.z, p.z));
		}
		return new Bounds { center = (min + max) * 0.5f, size = max - min };
	}
}

public class RealTime : MonoBehaviour
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
