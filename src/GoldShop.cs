/*
 * Lists the gold packs for sale inside the combined shop. InitMenu sets the return menu to
 * "MainMenu" and starts a coroutine that shows a loading indicator until the store fronts are
 * ready. The coroutine then adds one row per item of the "Gold" store front, followed by the
 * free-gold object, and refreshes the list. Each row's price arrives later through an asynchronous
 * cost lookup. ItemPurchase passes the selected row's StoreItem to StoreFrontManager and updates
 * gold when the purchase callback returns.
 */
using System.Collections;
using UnityEngine;
using EvneDor;
using EvneDor.Store;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace.StoreItems;

public class GoldShop : PurchaseMenuBase<GoldShop>
{
    [SerializeField] GameObject m_LoadingIndicator;
	[SerializeField] GameObject m_FreeGoldObject;
	
	protected override string MenuName
	{
		get
		{
			// The menu takes its name from the CombinedShop singleton's GameObject.
			return SingletonMonoBehaviour<CombinedShop>.Instance.gameObject.name;
		}
	}

    /// <summary>
    /// Initializes the menu.
    /// </summary>
    protected override void InitMenu()
    {
		if(m_FreeGoldObject != null)
		{
			// Reparented under this menu before _DelayedInit appends it as the last list entry.
			m_FreeGoldObject.transform.parent = transform;
		}
		
        OverrideReturnMenu("MainMenu");
        StartCoroutine("_DelayedInit");
    }

    void OnDisable()
    {
        StopCoroutine("_DelayedInit");
    }
	
    IEnumerator _DelayedInit()
    {
        m_LoadingIndicator.SetActive(true);

        // Polls once per frame with no timeout, so the loading indicator stays up until the store
        // fronts report ready.
        while(!StoreFrontManager.StoreFrontsReady)
        {
            yield return null;
        }

        m_LoadingIndicator.SetActive(false);

        // add each of the items
        m_ListDisplay.ClearList();


        StoreFront lFront = StoreFrontManager.GetStoreFront("Gold");

        for(int i = 0; i < lFront.Items.Length; i++)
        {
            AddNonProgress(lFront.Items[i], true);
        }

		// add the free gold offer
		if(m_FreeGoldObject != null)
		{
			m_ListDisplay.AddItem(m_FreeGoldObject.transform);
		}

        m_ListDisplay.RefreshDisplay();
    }

    private void AddNonProgress(StoreItem lStoreItem, bool lIsUtility)
    {
        // A row is created even when lStoreItem is null; it is then left uninitialised.
        GoldListItem lItem = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as GoldListItem;

        if(lStoreItem != null)
        {
            // Only the first reward and the first cost of each item are read.
            GoldRewardPackage lPackage = lStoreItem.Rewards[0] as GoldRewardPackage;

            lItem.Init(
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lPackage.GetNameLocalizationKey()).Replace("%s", lPackage.GoldAmount.ToString()),
                "I.A.P", 
                lStoreItem);

            InAppPurchaseManager.Instance.GetCostOfItem(lStoreItem.Costs[0] as InAppPurchaseCost, (string lCostString) =>
            {
                // The price is set whenever the lookup answers, so a row can show before its cost
                // string arrives.
                lItem.SetCostString(lCostString);
            });
        }
    }
    
    public void ItemPurchase(SelectableListItem lItem)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);
        StoreFrontManager.PurchaseItem(lItem.Data as StoreItem, (bool lResult) =>
        {
            // Runs whether lResult is true or false.
            UpdateGold();
        });
    }

    protected override void OnBackPressed()
    {
        base.OnBackPressed();
    }
}
