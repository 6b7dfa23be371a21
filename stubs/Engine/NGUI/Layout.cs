// Stand-in for NGUI's grid, table and scroll views (NGUI UI library, not available outside Unity).
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow { get; set; }

	void Update()
	{
		if (repositionNow) Reposition();
	}

	public void AddChild(Transform trans)
	{
		trans.parent = transform;
		Reposition();
	}

	/// <summary>
	/// Lays out every child, inactive ones included, in a single line by sibling order; NGUI's grid
	/// can also wrap at maxPerLine, sort, and skip inactive children.
	/// </summary>
	public void Reposition()
	{
		repositionNow = false;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(i * cellWidth, 0f, t.localPosition.z) : new Vector3(0f, -i * cellHeight, t.localPosition.z);
		}
	}
}

public class UITable : UIWidgetContainer
{
	public int columns;
	public bool repositionNow { get; set; }

	void Update()
	{
		if (repositionNow) Reposition();
	}

	// Children go in rows of `columns` (0 = one row), each cell's top-left at the running offset.
	public void Reposition()
	{
		repositionNow = false;
		int n = transform.childCount;
		if (n == 0) return;
		int cols = columns > 0 ? columns : n;
		Bounds[] b = new Bounds[n];
		float[] wid = new float[cols];
		float[] hgt = new float[(n + cols - 1) / cols];
		for (int i = 0; i < n; i++)
		{
			b[i] = NGUIMath.CalculateRelativeWidgetBounds(transform.GetChild(i));
			wid[i % cols] = Mathf.Max(wid[i % cols], b[i].size.x);
			hgt[i / cols] = Mathf.Max(hgt[i / cols], b[i].size.y);
		}
		float x = 0f, y = 0f;
		for (int i = 0; i < n; i++)
		{
			if (i > 0 && i % cols == 0)
			{
				x = 0f;
				y -= hgt[i / cols - 1];
			}
			Transform t = transform.GetChild(i);
			t.localPosition = new Vector3(x - (b[i].center.x - b[i].size.x * 0.5f), y - (b[i].center.y + b[i].size.y * 0.5f), t.localPosition.z);
			x += wid[i % cols];
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition() { }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
