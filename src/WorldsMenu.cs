/*
 * Fills the worlds shop list. InitMenu sets MainMenu as the return menu and starts a coroutine
 * that shows a loading indicator until the store fronts are ready, then builds one row per item in
 * the "Worlds" store front. Each row is shown as owned, priced in coins, or priced in real money,
 * with the real-money price arriving later through a callback. Selecting a row runs
 * OnWideItemPurchaseCallback, which buys the item through StoreFrontManager; on success it updates
 * gold and the row, and on a failed coin purchase it offers to buy more gold.
 */
using UnityEngine;
using System.Collections;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace.StoreItems;
using System;

public class WorldsMenu : PurchaseMenuBase<WorldsMenu>
{
	[SerializeField]
	private GameObject		m_LoadingIndicator;
	
	protected override string MenuName
	{
		get { return CombinedShop.Instance.gameObject.name; }
	}
	
	protected override void InitMenu()
	{
		OverrideReturnMenu("MainMenu");
		StartCoroutine("_DelayedInit");
	}
	
	private void OnDisable()
    {
		StopCoroutine("_DelayedInit");
	}
	
	private IEnumerator _DelayedInit()
	{
		// The indicator stays up while this polls every frame; OnDisable stops the coroutine by
		// name if the menu closes during the wait.
		m_LoadingIndicator.SetActive(true);
		
		while (StoreFrontManager.StoreFrontsReady == false)
		{
			yield return null;
		}
		
		m_LoadingIndicator.SetActive(false);
		Debug.Log("Starting list population");
		// Clearing first lets InitMenu run again, for example after an all-worlds unlock, and
		// rebuild the rows without keeping the old ones.
		m_ListDisplay.ClearList();
		
		StoreFront _storeFront = StoreFrontManager.GetStoreFront("Worlds");
		WorldRewardPackage _package = null;
		WideItemDisplay lItem = null;
		
		for (int Loop = 0; Loop < _storeFront.Items.Length; Loop++)
		{
			// Only each item's first reward is read, as a WorldRewardPackage, for its name,
			// description and sprite.
			_package = _storeFront.Items[Loop].Rewards[0] as WorldRewardPackage;

			lItem = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as WideItemDisplay;

			lItem.Init(LocalisationManager.Instance.GetLocalisation(_package.GetNameLocalizationKey()), LocalisationManager.Instance.GetLocalisation(_package.GetDescriptionLocalizationKey()), _package.GetSpriteName(), _storeFront.Items[Loop], OnWideItemPurchaseCallback);
			
			// An item counts as IAP only when its first cost is an InAppPurchaseCost. Rows with no
			// cost, or with a coin cost for a world already unlocked, are marked purchased, with
			// false passed when there is no cost.
			bool lIsIAP = (_storeFront.Items[Loop].Costs.Length > 0 && _storeFront.Items[Loop].Costs[0] as InAppPurchaseCost != null);
			// Check if the purchase was rewarded for FREE (Special case)
			if (_storeFront.Items[Loop].Costs.Length == 0 || (lIsIAP == false && User.Instance.IsWorldUnlocked((_storeFront.Items[Loop].Rewards[0] as WorldRewardPackage).NameKey)))
			{
				(lItem as WorldItem).SetPurchased(_storeFront.Items[Loop].Costs.Length != 0);
			}
			else if (lIsIAP == false)
			{
				// This branch is reached only for a locked world with a non-IAP cost, which is
				// read as a CoinPackage.
				lItem.SetSoftCost((_storeFront.Items[Loop].Costs[0] as CoinPackage).Coins);
			}
			else if (InAppPurchaseManager.Instance.GetProductCount(_storeFront.Items[Loop].Costs[0] as InAppPurchaseCost) > 0 || User.Instance.IsWorldUnlocked(WorldsEnum.all))
			{
				(lItem as WorldItem).SetPurchased(true);
			}
			else
			{
				// The price stays blank until GetCostOfItem's callback supplies the store's price
				// string.
				lItem.SetDataRealMoney(string.Empty);

			
				InAppPurchaseManager.Instance.GetCostOfItem(_storeFront.Items[Loop].Costs[0] as InAppPurchaseCost, delegate(string lCostString)
				{
					lItem.SetDataRealMoney(lCostString);
				});
			}
		}
		
		m_ListDisplay.RefreshDisplay();
		Debug.Log("List init complete.");
	}
	
	/// <summary>
	/// Callback for the item buttons. When an item is selected this is called. It requires the selected item's
	/// Data field to be set, otherwise it will throw an exception.
	/// </summary>
	/// <param name="lItem"></param>
	public void OnWideItemPurchaseCallback(SelectableListItem lItem)
	{
		if (lItem.Data == null)
		{
			throw new NullReferenceException("You have created a Wide Item bar but not given it any object data.");
		}
		else
		{
			AudioManager.Instance.PlayCue(AudioCueName.menu_select, false);
			
			StoreItem lStoreItem = lItem.Data as StoreItem;
			StoreFrontManager.PurchaseItem(lStoreItem, delegate(bool lResult)
			{
				Debug.Log("Worlds callback with result: " + lResult);
				
				if(lResult)
				{
					// A coin purchase logs the spent coins through LogMoneyForWorldsRefund; any
					// other purchase marks the row purchased at once.
					if(lStoreItem.Costs[0] as CoinPackage != null)
					{
						User.Instance.LogMoneyForWorldsRefund((lStoreItem.Costs[0] as CoinPackage).Coins);
					}
					else
					{
						(lItem as WorldItem).SetPurchased(true);
					}

					UpdateGold();
					
					WorldItem lWrealItem = (lItem as WorldItem);
					// The price text is cleared, and SetPurchased then gets true for coin costs
					// and false otherwise.
					lWrealItem.SetDataRealMoney(null);
					lWrealItem.SetPurchased((lStoreItem.Costs[0] as CoinPackage) != null);
					
					// Once every world is unlocked, the list is rebuilt, so the real-money rows
					// show as owned through the product-count check.
					if (User.Instance.IsWorldUnlocked(WorldsEnum.all))
					{
						InitMenu();
					}
				}
				else
				{
					// Only a failed coin purchase opens the cannot-afford dialog; a failed
					// real-money purchase shows nothing here.
					if (lStoreItem.Costs[0] as CoinPackage != null)
					{
						MessagePopup.ShowYesNoMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_cannot_afford_title),
						                              LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_cannot_afford_text),
						                              LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_yes),
						                              LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_no),
						                              delegate(bool lConfirm)
						                              {
							if(lConfirm == true)
							{
								BuyGoldPressed();
							}
						});
					}
				}
			});
		}
	}
}
