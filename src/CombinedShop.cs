/*
 * Hosts five sub-stores under one menu and keeps at most one of them visible. Enabling the menu
 * shows the chosen default store, the SetStore buttons swap stores behind a screen fade, and
 * disabling hides whatever is showing. m_ActiveStore holds the visible store between these calls.
 * OverrideDefaultStore only changes which store the next enable opens.
 */
using UnityEngine;

public class CombinedShop : FadeableMenu<CombinedShop> 
{
	public enum StoreOverride
	{
		Trolley,
		Upgrade,
		World,
		Gold,
		Character
	}
	
	[SerializeField] private WorldsMenu 		m_WorldMenu;
	[SerializeField] private TrolleyShop 		m_TrolleyMenu;
	[SerializeField] private CharacterSelect 	m_CharacterMenu;
	[SerializeField] private UpgradesMenu 		m_UpgradesMenu;
	[SerializeField] private GoldShop 			m_GoldShop;
	
	[SerializeField] private GameObject 		m_DefaultStore;
	
	private GameObject 	m_ActiveStore;
	
	private void OnEnable()
	{
		// With no default store nothing is hidden or shown and m_ActiveStore stays null, so the
		// first SetStore call shows its store without hiding any other.
		if (m_DefaultStore != null)
		{
			m_WorldMenu.gameObject.SetActive(false);
			m_TrolleyMenu.gameObject.SetActive(false);
			m_CharacterMenu.gameObject.SetActive(false);
			m_UpgradesMenu.gameObject.SetActive(false);
			m_GoldShop.gameObject.SetActive(false);
			
			m_ActiveStore = m_DefaultStore;
			m_DefaultStore.gameObject.SetActive(true);
		}
	}
	
	private void OnDisable()
	{
		if (m_ActiveStore != null)
		{
			m_ActiveStore.SetActive(false);
		}
		
		m_ActiveStore = null;
	}
	
	/// <summary>
	/// Only changes the store that the next OnEnable opens; the store already showing stays as it
	/// is.
	/// </summary>
	public void OverrideDefaultStore(StoreOverride lOverride)
	{
		switch (lOverride)
		{
		case StoreOverride.Character : m_DefaultStore = m_CharacterMenu.gameObject; break;
		case StoreOverride.Gold : m_DefaultStore = m_GoldShop.gameObject; break;
		case StoreOverride.Trolley : m_DefaultStore = m_TrolleyMenu.gameObject; break;
		case StoreOverride.Upgrade : m_DefaultStore = m_UpgradesMenu.gameObject; break;
		case StoreOverride.World : m_DefaultStore = m_WorldMenu.gameObject; break;
		}
	}

	public void SetStoreGold()
	{
		_SetStore(m_GoldShop.gameObject);
	}

	public void SetStoreWorlds()
	{
		_SetStore(m_WorldMenu.gameObject);
	}

	public void SetStoreCharacter()
	{
		_SetStore(m_CharacterMenu.gameObject);
	}

	public void SetStoreTrolley()
	{
		_SetStore(m_TrolleyMenu.gameObject);
	}

	public void SetStoreUpgrades()
	{
		_SetStore(m_UpgradesMenu.gameObject);
	}
	
	private void _SetStore(GameObject lStoreObject)
	{
		// Choosing the store that is already showing does nothing, with no sound and no fade.
		if (lStoreObject != m_ActiveStore)
		{
			AudioManager.Instance.PlayCue(AudioCueName.menu_select);
			// The swap runs in the fade-in callback, once the screen is covered, and then starts
			// the fade out.
			UIController.Instance.TriggerFadeIn(()=> {
				if (m_ActiveStore != null)
				{
					m_ActiveStore.SetActive(false);
				}
				lStoreObject.gameObject.SetActive(true);
				m_ActiveStore = lStoreObject;
				UIController.Instance.TriggerFadeOut();
			}, true);
		}
	}
}
