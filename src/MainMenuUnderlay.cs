/*
 * Builds the 3D character shown behind the main menu each time the object is enabled. A coroutine
 * waits for User to exist, empties every anchor, then instantiates the selected character's menu
 * prefab under the anchor of the same name.
 */
using UnityEngine;
using System.Collections;
using EvneDor.MiderelTrollRace.StoreItems;

public class MainMenuUnderlay : MonoBehaviour
{
#pragma warning disable 0649
	[SerializeField] Transform m_CharacterAnchors;
#pragma warning restore 0649

	void OnEnable()
	{
		StartCoroutine(_Init());
	}

	IEnumerator _Init()
	{
		while(User.Instance == null)
		{
			yield return null;
		}

		string lCharacterString = User.Instance.GetSafeCharString();

		if(m_CharacterAnchors != null)
		{
			//Remove any previous characters
			for(int i = 0; i < m_CharacterAnchors.childCount; i++)
			{
				Generic.DestroyChildren(m_CharacterAnchors.GetChild(i));
			}

			// Anchors are matched to the character string by name; with no match, no character is
			// shown.
			Transform lAnchor = m_CharacterAnchors.Find(lCharacterString);

			if(lAnchor != null)
			{
				LoadCharacter(lCharacterString, delegate(Object lObject)
				{
					GameObject lFocusedChar = Instantiate(lObject) as GameObject;
					lFocusedChar.transform.parent = lAnchor;
					lFocusedChar.transform.localPosition = Vector3.zero;
					lFocusedChar.transform.localScale = Vector3.one;
					lFocusedChar.transform.localRotation = Quaternion.identity;
					
					//Remove any scripts of potential conflict
					Billboard lBilboardScript = lFocusedChar.GetComponent<Billboard>();

					if(lBilboardScript != null)
					{
						Destroy(lBilboardScript);
					}

				});
			}
		}
	}

	/// <summary>
	/// Loads synchronously from Resources under MenuAnims and hands the result straight to the
	/// callback.
	/// </summary>
	void LoadCharacter(string lCharacter, System.Action<Object> lCallback)
	{
		Object lResult = Resources.Load<GameObject>("MenuAnims/"+lCharacter);
		if(lCallback != null)
		{
			lCallback.Invoke(lResult);
		}
		
	}
}
