/*
 * Singleton overlay that shows one character model in a menu and can tint a spinning background to
 * suit that character. ShowCharacter is the main entry point. It activates the overlay if it is
 * hidden, empties every anchor, and loads the character's prefab from Resources through
 * LoadCharacter. It then parents the instance under the anchor of the same name. The background
 * materials take their colours from a per-character table, and m_CurrentChar stops repeated calls
 * for the same character from rebuilding anything. Awake hides the overlay at start, and Activate
 * and Deactivate toggle it afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterOverlayController : SingletonMonoBehaviour<CharacterOverlayController>
{
	[Header("- Character Overlay -")]
	[SerializeField] private Transform m_CharacterAnchors = null;
	/// <summary>
	/// Material assets whose colours are overwritten by each ShowCharacter call with a background,
	/// so every renderer using them changes too.
	/// </summary>
	[SerializeField] private Material m_ForegroundMaterial;
	[SerializeField] private Material m_BackgroundMaterial;
	[SerializeField] private TweenRotation m_Spinner;
	[SerializeField] private GameObject m_CharBackground = null;

	/// <summary>
	/// Last name passed to ShowCharacter, compared case-insensitively to skip redundant rebuilds;
	/// it is stored before the anchors are checked.
	/// </summary>
	private string m_CurrentChar;

	private struct ColourSet
	{
		public Color Foreground;
		public Color Background;
	}
	/// <summary>
	/// Foreground and background tint per character, looked up by the enum User returns for a
	/// character name.
	/// </summary>
	private Dictionary<CharacterEnum, ColourSet> m_Colours;

	public CharacterOverlayController()
	{
		// Several characters share the same colour pairs. Any character missing from this table
		// falls back to miderel's colours when shown.
		m_Colours = new Dictionary<CharacterEnum, ColourSet>()
		{
			{ CharacterEnum.all, new ColourSet {
				Foreground = new Color(237 / 255f, 217 / 255f, 32 / 255f, 1),
				Background = new Color(219 / 255f, 108 / 255f, 0 / 255f, 1)}},

			{ CharacterEnum.miderel, new ColourSet {
				Foreground = new Color(71 / 255f, 212 / 255f, 255 / 255f, 1),
				Background = new Color(0 / 255f, 153 / 255f, 255 / 255f, 1)}},

			{ CharacterEnum.capitan, new ColourSet {
				Foreground = new Color(71 / 255f, 212 / 255f, 255 / 255f, 1),
				Background = new Color(0 / 255f, 153 / 255f, 255 / 255f, 1)}},

			{ CharacterEnum.viking, new ColourSet {
				Foreground = new Color(150 / 255f, 238 / 255f, 32 / 255f, 1),
				Background = new Color(1 / 255f, 153 / 255f, 52 / 255f, 1)}},

			{ CharacterEnum.ninja, new ColourSet {
				Foreground = new Color(238 / 255f, 108 / 255f, 32 / 255f, 1),
				Background = new Color(219 / 255f, 0 / 255f, 0 / 255f, 1)}},

			{ CharacterEnum.nalu, new ColourSet {
				Foreground = new Color(71 / 255f, 212 / 255f, 255 / 255f, 1),
				Background = new Color(0 / 255f, 153 / 255f, 255 / 255f, 1)}},

			{ CharacterEnum.aloha, new ColourSet {
				Foreground = new Color(150 / 255f, 238 / 255f, 32 / 255f, 1),
				Background = new Color(1 / 255f, 153 / 255f, 52 / 255f, 1)}},

			{ CharacterEnum.hugoline, new ColourSet {
				Foreground = new Color(239 / 255f, 154 / 255f, 1, 1),
				Background = new Color(1, 71 / 255f, 254 / 255f, 1)}},

			{ CharacterEnum.agent_miderel, new ColourSet {
				Foreground = new Color(238 / 255f, 108 / 255f, 32 / 255f, 1),
				Background = new Color(219 / 255f, 0 / 255f, 0 / 255f, 1)}},

			{ CharacterEnum.snoop, new ColourSet {
				Foreground = new Color(237 / 255f, 217 / 255f, 32 / 255f, 1),
				Background = new Color(219 / 255f, 108 / 255f, 0 / 255f, 1)}},

			{ CharacterEnum.indy_miderel, new ColourSet {
				Foreground = new Color(150 / 255f, 238 / 255f, 32 / 255f, 1),
				Background = new Color(1 / 255f, 153 / 255f, 52 / 255f, 1)}},

			{ CharacterEnum.trollmacher, new ColourSet {
				Foreground = new Color(237 / 255f, 30 / 255f, 36 / 255f, 1),
				Background = new Color(219 / 255f, 0 / 255f, 0 / 255f, 1)}},

			{ CharacterEnum.new_char, new ColourSet {
				Foreground = new Color(71 / 255f, 212 / 255f, 255 / 255f, 1),
				Background = new Color(0 / 255f, 153 / 255f, 255 / 255f, 1)}},
		};
	}

	new public void Awake()
	{
		// Only the first instance runs the base setup and starts hidden; a later duplicate skips
		// both.
		if (SingletonMonoBehaviour<CharacterOverlayController>.Instance == null)
		{
			base.Awake();
			// m_GameObject is inherited from the singleton base; the overlay stays hidden until
			// Activate or ShowCharacter turns it on.
			m_GameObject.SetActive(false);
		}
	}

	public void Activate()
	{
		m_GameObject.SetActive(true);
	}

	public void ShowCharacter(string lCharacter, bool lUseBackground)
	{
		// A second call with the same name, in any letter case, does nothing, even if
		// lUseBackground differs from the earlier call.
		if (!lCharacter.Equals(m_CurrentChar, System.StringComparison.OrdinalIgnoreCase))
		{
			m_CurrentChar = lCharacter;
			if (!m_GameObject.activeInHierarchy)
			{
				Activate();
			}

			if (m_CharacterAnchors != null)
			{
				for (int i = 0; i < m_CharacterAnchors.childCount; i++)
				{
					// Every anchor is emptied, not just the target one, so only the newly loaded
					// model, if any, remains.
					m_CharacterAnchors.GetChild(i).DestroyChildren();
				}

				// The safe string names both the anchor child and the prefab under
				// Resources/MenuAnims; if no anchor has that name, the old model is still gone and
				// nothing is shown.
				string lResource = User.Instance.GetSafeCharString(lCharacter);
				Transform lAnchor = m_CharacterAnchors.Find(lResource);
				if (lAnchor != null)
				{
					StopAllCoroutines();
					LoadCharacter(lResource, (lObject) =>
					{
						// The prefab is instantiated, then reset to the anchor's origin at unit
						// scale, and its Billboard component is removed so it does not run on the
						// menu copy.
						GameObject lGameObject = Instantiate(lObject) as GameObject;

						lGameObject.transform.parent = lAnchor;
						lGameObject.transform.localPosition = Vector3.zero;
						lGameObject.transform.localScale = Vector3.one;
						Billboard lBillboard = lGameObject.GetComponent<Billboard>();
						if (lBillboard != null) {
							Destroy(lBillboard);
						}
					});
				}
				
				// The background is toggled even when no anchor matched.
				m_CharBackground.SetActive(lUseBackground);
				if (lUseBackground)
				{
					CharacterEnum lChar = User.Instance.GetCharacterEnum(lCharacter);
					if (!m_Colours.ContainsKey(lChar))
					{
						lChar = CharacterEnum.miderel;
					}
					m_ForegroundMaterial.color = m_Colours[lChar].Foreground;
					m_BackgroundMaterial.color = m_Colours[lChar].Background;
					// The 'all' entry keeps the background still; every other character turns on
					// the rotation tween.
					m_Spinner.enabled = (lChar != CharacterEnum.all);
				}
			}
		}
	}

    private void LoadCharacter(string lCharacter, System.Action<Object> lCallback)
    {
        // Resources.Load runs synchronously, so the callback fires before ShowCharacter returns; a
        // missing prefab is passed to the callback as null.
        Object lCharacterPrefab = Resources.Load<GameObject>("MenuAnims/" + lCharacter);

		if (lCallback != null)
		{
			lCallback(lCharacterPrefab);
		}
    }

	public void Deactivate()
	{
		// Does nothing when no game object is set.
		if (m_GameObject != null)
		{
			m_GameObject.SetActive(false);
		}
	}
}
