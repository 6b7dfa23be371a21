/*
 * Fills a panel with one random store offer the player doesn't own yet: a character, a world, or
 * an upgrade that isn't maxed out. OnEnable repeats random picks until one succeeds, then shows
 * the chosen item's localised name, description and matching sprite.
 */
using UnityEngine;

public class PitstopPanel : MonoBehaviour
{
#pragma warning disable 0649
	[SerializeField]UILabel m_UpgradeLabelTitle;
	[SerializeField]UILabel m_UpgradeLabelDesc;

	[SerializeField] GameObject[] m_ItemSprites;
#pragma warning restore 0649

	/// <summary>
	/// Caps the retries so enabling can't loop forever when everything is owned; if every attempt
	/// fails, the labels keep their previous text.
	/// </summary>
	const int MAX_SELECTION_ATTEMPTS = 100;

	bool _selectedItem = false;

	void OnEnable()
	{
		_selectedItem = false;
		int lAttempts = 0;
		while(!_selectedItem && lAttempts < MAX_SELECTION_ATTEMPTS)
		{
			SelectRandomStoreItem();
			lAttempts++;
		}
	}

	void SelectRandomStoreItem()
	{
		// Integer Range(0, 3) excludes 3, so it selects one of the three cases. Only each item's
		// first reward is checked, and an owned pick returns with _selectedItem still false.
		int rand = Random.Range(0, 3);
		EvneDor.Store.Core.StoreFront storeFront = null;
		switch (rand)
		{
		case 0:
			storeFront = StoreFrontManager.GetStoreFront("Characters");
			rand = Random.Range(0, storeFront.Items.Length);
			EvneDor.MiderelTrollRace.StoreItems.CharacterRewardPackage reward = storeFront.Items[rand].Rewards[0] as EvneDor.MiderelTrollRace.StoreItems.CharacterRewardPackage;
			if (User.Instance.IsCharacterUnlocked(reward.Character))
				break;
			_selectedItem = true;
			m_UpgradeLabelTitle.text = LocalisationManager.Instance.GetLocalisation(reward.GetNameLocalizationKey());
			m_UpgradeLabelDesc.text = LocalisationManager.Instance.GetLocalisation(reward.GetDescriptionLocalizationKey());
			// Character picks pass an empty id, so every sprite with a non-empty name is switched
			// off.
			EnableSprite(string.Empty);
			break;
		case 1:
			storeFront = StoreFrontManager.GetStoreFront("Worlds");
			rand = Random.Range(0, storeFront.Items.Length);
			EvneDor.MiderelTrollRace.StoreItems.WorldRewardPackage worldReward = storeFront.Items[rand].Rewards[0] as EvneDor.MiderelTrollRace.StoreItems.WorldRewardPackage;
			if (User.Instance.IsWorldUnlocked(worldReward.NameKey))
				break;
			_selectedItem = true;
			m_UpgradeLabelTitle.text = LocalisationManager.Instance.GetLocalisation(worldReward.GetNameLocalizationKey());
			m_UpgradeLabelDesc.text = LocalisationManager.Instance.GetLocalisation(worldReward.GetDescriptionLocalizationKey());
			EnableSprite(worldReward.GetSpriteName());
			break;
		case 2:
			storeFront = StoreFrontManager.GetStoreFront("Utilities");
			rand = Random.Range(0, storeFront.Items.Length);
			EvneDor.MiderelTrollRace.StoreItems.GenericUpgradesItem upgradeReward = storeFront.Items[rand].Rewards[0] as EvneDor.MiderelTrollRace.StoreItems.GenericUpgradesItem;
			if (User.Instance.UpgradeIsMaxedOut(upgradeReward.NameKey))
				break;
			_selectedItem = true;
			m_UpgradeLabelTitle.text = LocalisationManager.Instance.GetLocalisation(upgradeReward.GetNameLocalizationKey());
			m_UpgradeLabelDesc.text = LocalisationManager.Instance.GetLocalisation(upgradeReward.GetDescriptionLocalizationKey());
			EnableSprite(upgradeReward.GetSpriteName());
			break;
		}
	}
	
	void EnableSprite(string spriteID)
	{
		for (int i = 0; i < m_ItemSprites.Length; i++)
		{
			// Names are compared case-insensitively; only sprites whose name matches stay active
			// and all others are turned off.
			if (spriteID.Equals(m_ItemSprites[i].name, System.StringComparison.OrdinalIgnoreCase))
				m_ItemSprites[i].SetActive(true);
			else
				m_ItemSprites[i].SetActive(false);
		}

	}
}
