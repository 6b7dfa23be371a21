// Stand-in for NGUI's widgets and panels (NGUI UI library, not available outside Unity).
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public virtual float alpha { get; set; } = 1f;
	/// <summary>
	/// SetAnchor and UpdateAnchors do nothing here; in NGUI they tie the rect's edges to the given
	/// object and move the rect to follow it.
	/// </summary>
	public void SetAnchor(GameObject go) { }
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top) { }
	public void Update() { }
	public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
	public Color color { get; set; } = Color.white;
	public int depth { get; set; }
	public int width { get; set; } = 100;
	public int height { get; set; } = 100;
	public virtual Texture mainTexture { get; set; }

	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
}

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
	public int fontSize { get; set; } = 16;
	public UIFont bitmapFont { get; set; }
	public NGUIText.Alignment alignment { get; set; }
}

public class UIBasicSprite : UIWidget { }

public class UISprite : UIBasicSprite
{
	public string spriteName { get; set; }
}

public class UITexture : UIBasicSprite { }

public class UIPanel : UIRect
{
	public int depth { get; set; }
	public UIDrawCall.Clipping clipping { get; set; }
	public Vector2 clipSoftness { get; set; }
	public void RebuildAllDrawCalls() { }
	public void Refresh() { }
	public void SetDirty() { }
}

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, SoftClip }
}

public static class NGUIText
{
	public enum Alignment { Left, Center, Right }
}

public class UIFont : MonoBehaviour { }

public class UIAtlas : MonoBehaviour { }
