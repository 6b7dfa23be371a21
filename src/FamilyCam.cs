/*
 * Shows a looping family animation with the player's current character. Awake lets only the first
 * instance set itself up and then hides it. Init switches the containers back on and starts the
 * Miderel or Hugoline clip based on the character name. It then empties the character anchors,
 * loads a prefab named after the character from Resources into the matching anchor and fades it
 * in. SetButtonState, FadeComplete and Hide then toggle the button graphics, the fade object and
 * the containers.
 */
using UnityEngine;
using System.Collections.Generic;

public class FamilyCam : SingletonMonoBehaviour<FamilyCam> 
{
	public enum Mode
	{
		MiderelAndKids,
		HugolineAndKids
	}

	List<string> m_MiderelChars = new List<string>(new string[]{"char_miderel", "char_capitan", "char_pirate", "char_indiana_troll", "char_indy_miderel", "char_snoop_troll", "char_snoop", "char_viking", "char_agent_miderel", "char_trollmacher", "char_nalu"});
	List<string> m_HugolineChars = new List<string>(new string[]{"char_hugoline", "char_ninja", "char_aloha"});

	UnityEngine.Camera	_cam;

	[SerializeField] private GameObject 	m_Container;
	[SerializeField] private Animation		m_FamilyAnim;
	[SerializeField] private Transform		m_CharactersRoot;
	[SerializeField] private AnimationClip	m_HugolineAndKids;
	[SerializeField] private AnimationClip 	m_MiderelAndKids;
	[SerializeField] private GameObject		m_ButtonNormal;
	[SerializeField] private GameObject		m_ButtonPressed;
	[SerializeField] private GameObject		m_ContainerAll;
	[SerializeField] private TweenAlpha		m_FadeTween;

	public void Awake()
	{
		if(FamilyCam.Instance == null)
		{
			// Singleton setup runs only when no instance exists yet, so a later copy neither
			// registers nor hides itself.
			base.Awake();
			gameObject.SetActive(false);
		}
	}

	public void Init()
	{
		m_ContainerAll.SetActive(true);
		gameObject.SetActive(true);
		m_Container.SetActive(true);
		// save off local reference to the camera we'll be hijacking
		_cam = GetComponent<UnityEngine.Camera>();

		m_FadeTween.gameObject.SetActive(true);
		// Rewinds the fade tween so each Init starts it from the beginning before the character
		// appears.
		m_FadeTween.ResetToBeginning();

		// choose between playing the animation for Miderel or Hugoline style variations
		string charLabel = User.Instance.GetSafeCharString();
		// Only names in the Miderel list choose the Miderel clip. Every other name, including unknown
		// ones, gets the Hugoline clip.
		if(m_MiderelChars.Contains(charLabel))
		{
			m_FamilyAnim.Play(m_MiderelAndKids.name);
		}
		else
		{
			m_FamilyAnim.Play(m_HugolineAndKids.name);
		}
		// ensure it plays no matter what
		m_FamilyAnim.wrapMode = WrapMode.Loop;

		// clear out the character root
		if(m_CharactersRoot != null)
		{
			// Clears what is inside each anchor but keeps the anchors themselves, so Find below
			// can still locate them by name.
			for(int i = 0; i < m_CharactersRoot.childCount; i++){Generic.DestroyChildren(m_CharactersRoot.GetChild(i));}

			// grab the live animation anchor
			string safeCharString = User.Instance.GetSafeCharString();
			Transform liveAnimAnchor = m_CharactersRoot.Find(safeCharString);
			// If no anchor matches the character name, nothing is loaded and the fade tween does
			// not play.
			if(liveAnimAnchor != null)
			{
				LoadCharacter(safeCharString, (UnityEngine.Object lObject)=>
				{
					GameObject lInstance = GameObject.Instantiate(lObject) as GameObject;
					lInstance.transform.parent = liveAnimAnchor;
					lInstance.transform.localPosition = Vector3.zero;
					lInstance.transform.localScale = Vector3.one;
					m_FadeTween.PlayForward();
				});
			}
		}
	}

	private void LoadCharacter(string lCharacter, System.Action<UnityEngine.Object> lCallback)
	{
		// Resources.Load is synchronous, so the callback runs before LoadCharacter returns.
		UnityEngine.Object resource = Resources.Load<GameObject>("Minigame/"+lCharacter);

		if(lCallback != null)
		{
			lCallback(resource);
		}
	}

	public void SetButtonState(bool lActive)
	{
		// True shows the normal graphic and false the pressed one. After either call exactly one
		// of the two is active.
		if(lActive)
		{
			m_ButtonNormal.SetActive(true);
			m_ButtonPressed.SetActive(false);
		}
		else
		{
			m_ButtonNormal.SetActive(false);
			m_ButtonPressed.SetActive(true);
		}
	}

	public void FadeComplete()
	{
		m_FadeTween.gameObject.SetActive(false);
	}

	public void Hide()
	{
		m_GameObject.SetActive(false);
		m_ContainerAll.SetActive(false);
	}
}
