/*
 * List row that is either a non-selectable section header or a selectable entry carrying a data
 * object, with an optional alert icon.
 */
using UnityEngine;

public class AlertableListItem : SelectableListItem
{
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private GameObject m_HeaderSprite;
	[SerializeField] private GameObject m_AlertSprite;

	/// <summary>
	/// White at 70% alpha, used to dim the label of a locked entry.
	/// </summary>
	private static readonly Color m_DisabledColour = new Color(1f, 1f, 1f, 0.7f);

	public void InitAsHeader(string lName)
	{
		m_NameLabel.text = lName;
		m_NameLabel.color = Color.white;
		m_HeaderSprite.SetActive(true);
		SetSelectable(false);
		m_AlertSprite.SetActive(false);

		// Cleared so a row used as a header carries no entry's data.
		m_Data = null;
	}

	public void Init(string lName, object lData, bool lLocked, bool lAlert)
	{
		m_Data = lData;
		if (!lLocked)
		{
			m_NameLabel.text = lName;
			m_NameLabel.color = Color.white;
		}
		else
		{
			// A locked entry hides its real name and shows the localised locked text instead.
			m_NameLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.upgrade_locked);
			m_NameLabel.color = m_DisabledColour;
		}
		m_HeaderSprite.SetActive(false);
		SetSelectable(true);
		// A locked entry never shows the alert: Init(name, data, true, true) leaves the icon
		// hidden.
		SetAlert(!lLocked && lAlert);		
	}

	/// <summary>
	/// Set whether the item shows the alert icon or not.
	/// </summary>
	/// <param name="lAlert">Whether to show the icon or not</param>
	public void SetAlert(bool lAlert)
	{
		m_AlertSprite.SetActive(lAlert);
	}
}
