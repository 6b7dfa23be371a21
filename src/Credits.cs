/*
 * Builds a scrolling credits roll from a JSON text asset the first time the menu is enabled. It
 * then moves the roll upward each frame until it has travelled its full distance, and closes
 * itself through BackPressed. The first enable creates NGUI labels, spacers, textures and nested
 * tables under the main table through _ProcessGroup and the _Create helpers, lays them out and
 * measures the scroll distance. Holding the press button switches _Tick to the pressed speed
 * through PressCallback. Later enables reuse the built content and only reset the position and the
 * distance travelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvneDor.MiniJSON;
using UnityEngine;

public class Credits : FadeableMenu<Credits> {
	private const string HEADER_FONT 	= "Header";
	private const string HEADER2_FONT 	= "Header2";
	private const string BODY_FONT 		= "Body";
	private const int HEADER_SIZE 		= 72;
	private const int HEADER2_SIZE 		= 64;
	private const int SMALL_SPACER 		= 16;
	private const int BODY_SIZE 		= 28;
	private const int DEPTH 			= 32;
	private const int DEFAULT_WIDTH 	= 800;


	[SerializeField] private TextAsset m_CreditsFile;
	[SerializeField] private UITable m_MainTable;
	[SerializeField] private UIEventListener m_PressButton;
	
	[SerializeField] private UIFont[] m_Fonts;
	[SerializeField] private float m_NormalSpeed;
	[SerializeField] private float m_PressedSpeed;
	
	[SerializeField] private Texture2D[] m_Textures;
	
	private float m_DeltaToMove;
	private float m_MovedDistance;
	private bool m_Initialized = false;
	
	private Transform m_ScrollingTransform;
	private Vector3 m_InitPos;
	
	private bool m_Pressed;

	void OnEnable()
	{
		if (!m_Initialized)
		{
			m_ScrollingTransform = m_MainTable.transform;
			m_InitPos = m_ScrollingTransform.transform.localPosition;
			
			Generic.DestroyChildren(m_MainTable.gameObject);
			GameObject lParent = m_MainTable.gameObject;
			// The JSON must have Title, Subtitle, Groups and Footer keys; the dictionary indexer
			// throws if any of them is missing.
			Dictionary<string, object> lCreditsData = Json.Deserialize(m_CreditsFile.text) as Dictionary<string, object>;
			
			
			UILabel lLabel = _CreateLabel(lParent, HEADER_FONT, HEADER_SIZE, DEFAULT_WIDTH, DEPTH, NGUIText.Alignment.Center);
			lLabel.text = lCreditsData["Title"] as string;
			lLabel = _CreateLabel(lParent, HEADER2_FONT, HEADER2_SIZE, DEFAULT_WIDTH, DEPTH, NGUIText.Alignment.Center);
			lLabel.text = lCreditsData["Subtitle"] as string;
			
			// Each group is preceded by a spacer HEADER_SIZE (72) high, and the footer follows a
			// 140 high spacer after the last group.
			List<object> lGroups = lCreditsData["Groups"] as List<object>;
			for (int i = 0; i < lGroups.Count; i++)
			{
				_CreateSpacer(lParent, HEADER_SIZE);
				_ProcessGroup(lGroups[i] as Dictionary<string, object>, lParent);
			}
			
			_CreateSpacer(lParent, 140);
			lLabel = _CreateLabel(lParent, BODY_FONT, BODY_SIZE, DEFAULT_WIDTH, DEPTH, NGUIText.Alignment.Center);
			lLabel.text = lCreditsData["Footer"] as string;
			// Reposition lays out every row added above, and the bounds are measured only after
			// it, so the height reflects the final layout.
			m_MainTable.repositionNow = true;
			m_MainTable.Reposition();
			// Content height plus twice the start offset: with content 3000 high and a start y of
			// -400, the roll moves 3000 + 800 = 3800 units before closing.
			m_DeltaToMove = NGUIMath.CalculateRelativeWidgetBounds(m_MainTable.transform).size.y + Mathf.Abs(m_InitPos.y) * 2;
			m_Initialized = true;
			m_PressButton.onPress = PressCallback;
		}
		else
		{
			// This branch adds the same start-offset term as the first build, so later runs
			// scroll the same distance.
			m_DeltaToMove = NGUIMath.CalculateRelativeWidgetBounds(m_MainTable.transform).size.y + Mathf.Abs(m_InitPos.y) * 2;
			m_Initialized = true;
			m_ScrollingTransform.localPosition = m_InitPos;
		}
		m_MovedDistance = 0;
		StartCoroutine("_Tick");
	}
	
	void OnDisable()
	{
		StopCoroutine("_Tick");
	}
	
	IEnumerator _Tick()
	{
		while (true)
		{
			if (m_MovedDistance < m_DeltaToMove)
			{
				// The step is speed times frame time, so the scroll rate does not depend on frame
				// rate; the pressed speed applies while the button is held.
				float lDelta =  (m_Pressed ? m_PressedSpeed : m_NormalSpeed) * Time.deltaTime;
				m_MovedDistance += lDelta;
				m_ScrollingTransform.localPosition += Vector3.up * lDelta;
			}
			else
			{
				// Once the full distance is covered the menu closes itself and the loop ends.
				BackPressed();
				break;
			}
			yield return null;
		}
	}
	
	
	public void PressCallback(GameObject lObj, bool lPressed)
	{
		m_Pressed = lPressed;
	}

	private void _ProcessGroup(Dictionary<string, object> lGroup, GameObject lParent)
	{
		UILabel lLabel = null;
		// A group with a non-empty Image shows that texture instead of a GroupName heading.
		// ImageSize must then be present as width x height: "256x128" splits into "256" and "128",
		// giving a texture 256 wide and 128 high.
		if (lGroup.ContainsKey("Image") && !string.IsNullOrEmpty(lGroup["Image"] as string))
		{
			string[] lSizes = (lGroup["ImageSize"] as string).Split('x');
			_CreateTexture(lParent, lGroup["Image"] as string, lSizes);
			
			_CreateSpacer(lParent, SMALL_SPACER);
		}
		else
		{
			lLabel = _CreateLabel(lParent, HEADER2_FONT, HEADER2_SIZE, DEFAULT_WIDTH, DEPTH, NGUIText.Alignment.Center);
			lLabel.text = lGroup["GroupName"] as string;
		}

		// Type is matched ignoring case; a group with any other type gets only its heading or
		// image.
		if ((lGroup["Type"] as string).Equals("TitleAndName", StringComparison.OrdinalIgnoreCase))
		{
			UITable lTable = _CreateTable(2);
			GameObject lParentCols = lTable.gameObject;
			List<object> l2ColGroup = lGroup["Data"] as List<object>;
			for (int i = 0; i < l2ColGroup.Count; i++)
			{
				// Each entry is a two-item list. The first item is right-aligned and the second
				// left-aligned, each in a 400-wide cell and padded with two spaces, so the pair
				// meets at the centre of the 800 width.
				List<object> lEntry = l2ColGroup[i] as List<object>;
				
				lLabel = _CreateLabel(lParentCols, BODY_FONT, BODY_SIZE, 400, DEPTH, NGUIText.Alignment.Right);
				lLabel.text = (lEntry[0] as string) + "  ";
				
				lLabel = _CreateLabel(lParentCols, BODY_FONT, BODY_SIZE, 400, DEPTH, NGUIText.Alignment.Left);
				lLabel.text = "  " + lEntry[1];
				lLabel.alignment = NGUIText.Alignment.Left;
			}
			lTable.repositionNow = true;
			lTable.Reposition();
		}
		else if ((lGroup["Type"] as string).Equals("TwoColumnName", StringComparison.OrdinalIgnoreCase))
		{
			UITable lTable = _CreateTable(2);
			GameObject lParentCols = lTable.gameObject;
			// Data here is a flat list of names filled across two columns, so five names make
			// three rows, with the last row holding one name.
			List<object> l2ColGroup = lGroup["Data"] as List<object>;
			for (int i = 0; i < l2ColGroup.Count; i++)
			{
				lLabel = _CreateLabel(lParentCols, BODY_FONT, BODY_SIZE, 400, DEPTH, NGUIText.Alignment.Center);
				lLabel.text = l2ColGroup[i] as string;
			}
			lTable.repositionNow = true;
			lTable.Reposition();
		}
		else if ((lGroup["Type"] as string).Equals("SingleColumnName", StringComparison.OrdinalIgnoreCase))
		{
			UITable lTable = _CreateTable(1);
			GameObject lParentCols = lTable.gameObject;
			List<object> l2ColGroup = lGroup["Data"] as List<object>;
			for (int i = 0; i < l2ColGroup.Count; i++)
			{
				lLabel = _CreateLabel(lParentCols, BODY_FONT, BODY_SIZE, 400, DEPTH, NGUIText.Alignment.Center);
				lLabel.text = l2ColGroup[i] as string;
			}
		}
	}
	
	private void _CreateTexture(GameObject lParent, string lName, string[] lSize)
	{
		// The first texture whose name matches, ignoring case, is used; if none matches, nothing
		// is added for the image.
		for (int i = 0; i < m_Textures.Length; i++)
		{
			if (m_Textures[i].name.Equals(lName, StringComparison.OrdinalIgnoreCase))
			{
				// An empty header-size label carries the texture as its child, so the table
				// positions the image like any other row.
				UILabel lLabel = _CreateLabel(lParent, HEADER2_FONT, HEADER2_SIZE, DEFAULT_WIDTH, DEPTH, NGUIText.Alignment.Center);
				lLabel.text = string.Empty;
				UITexture lTexture = NGUITools.AddChild<UITexture>(lLabel.gameObject);
				lTexture.name = "Texture_" + lName;
				lTexture.mainTexture = m_Textures[i];
				lTexture.width = int.Parse(lSize[0]);
				lTexture.height = int.Parse(lSize[1]);
				break;
			}
		}
		
	}
	
	private void _CreateSpacer(GameObject lTarget, int lSize)
	{
		// An empty label with only a height set, which gives the table a vertical gap of that
		// size.
		UILabel lLabel = NGUITools.AddChild<UILabel>(lTarget);
		lLabel.height = lSize;
		lLabel.name = "Spacer";
	}
	
	private UILabel _CreateLabel(GameObject lParent, string lFont, int lSize, int lWidth, int lDepth, NGUIText.Alignment lAlignment)
	{
		UILabel lLabel = NGUITools.AddChild<UILabel>(lParent);
		lLabel.bitmapFont = _GetFont(lFont);
		lLabel.width = lWidth;
		lLabel.height = lSize;
		lLabel.depth = lDepth;
		lLabel.fontSize = lSize;
		lLabel.alignment = lAlignment;
		return lLabel;
	}
	
	private UITable _CreateTable(int lColumns)
	{
		UITable lTable = NGUITools.AddChild<UITable>(m_MainTable.gameObject);
		lTable.columns = lColumns;
		return lTable;
	}
	
	private UIFont _GetFont(string lFont)
	{
		for (int i = 0; i < m_Fonts.Length; i++)
		{
			if (m_Fonts[i].name.Equals(lFont, StringComparison.OrdinalIgnoreCase))
			{
				return m_Fonts[i];
			}
		}
		
		// An unknown font name falls back to the first font; an empty font array throws here.
		return m_Fonts[0];
	}
}
