/*
 * Builds a shop list in three sections (utilities, powerups, specials) once the store fronts
 * report ready, and handles purchases made from its rows. InitMenu starts a coroutine that shows a
 * loading indicator and waits on StoreFrontManager.StoreFrontsReady. It then clears the list and
 * adds each section's header and rows in order. Leveled powerups are collected per reward type
 * into a LeveledUpgradeGroup, and each displayed row is mapped to its group in m_Upgradables so a
 * successful purchase can switch that row to the next level. Each purchase goes through
 * StoreFrontManager.PurchaseItem; when a coin-priced purchase fails, the user is offered the gold
 * purchase flow.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace.StoreItems;

public class UpgradesMenu : PurchaseMenuBase<UpgradesMenu> 
{
    #region Member Variables
    /// <summary>
    /// Maps each leveled-upgrade row to the group it was built from. It is recreated on each
    /// powerups rebuild and read by UpgradePurchaseRequest to find the level after the one just
    /// bought.
    /// </summary>
    private Dictionary<SelectableListItem, LeveledUpgradeGroup> m_Upgradables;
	/// <summary>
	/// Cached at the start of each rebuild. When true, every leveled upgrade is written to the user
	/// at its top level while its row is built.
	/// </summary>
	private bool m_AllUpgradesUnlocked;

    [SerializeField] private GameObject m_LoadingIndicator;
    #endregion Member Variables

    #region Properties
    /// <summary>
    /// Returns the name of the CombinedShop singleton's GameObject rather than this menu's own
    /// object name.
    /// </summary>
    protected override string MenuName {
        get {
            return SingletonMonoBehaviour<CombinedShop>.Instance.gameObject.name;
        }
    }
    #endregion Properties

    #region Private Classes
    /// <summary>
    /// Collects the store items of one leveled-upgrade type and tracks the highest Level among
    /// their first rewards. Rows use it to look up the item for a given level and to show progress
    /// as a fraction of that top level.
    /// </summary>
    private class LeveledUpgradeGroup
    {
        #region Member Variables
        private List<StoreItem> m_Items;
        /// <summary>
        /// Highest LeveledUpgrade.Level seen among the added items; it stays 0 until the first
        /// costed item is added.
        /// </summary>
        private int m_MaxLevel;
        #endregion Member Variables

        #region Properties
        public int GroupSize {
            get {
                return m_Items == null ? 0 : m_Items.Count;
            }
        }

        public int MaxLevel {
            get {
                return m_MaxLevel;
            }
        }
        #endregion Properties

        #region Group Accessors
        public StoreItem GetItem(int lIndex)
        {
            // Out-of-range indices are clamped to the first or last item; for example, index 7 in
            // a three-item group returns the item at index 2.
            return m_Items == null ? null : m_Items[Mathf.Clamp(lIndex, 0, m_Items.Count - 1)];
        }

        public float GetProgress(int lCurrentLevel)
        {
            // The level is clamped to 0..MaxLevel. With MaxLevel 4, level 3 gives 0.75 and level 6
            // gives 1.
            lCurrentLevel = Mathf.Clamp(lCurrentLevel, 0, m_MaxLevel);
            return (float)lCurrentLevel / (float)m_MaxLevel;
        }

        public void AddItem(StoreItem lUpgrade)
        {
            // Items with no cost are skipped and never count toward MaxLevel.
            if(lUpgrade.Costs == null || lUpgrade.Costs.Length == 0) {
                return;
            }

            if(m_Items == null)
            {
                m_Items = new List<StoreItem>();
                m_MaxLevel = 0;
            }

            // Adding the same item twice neither adds a second entry nor changes MaxLevel.
            if(!m_Items.Contains(lUpgrade))
            {
                m_Items.Add(lUpgrade);
                // The first reward is cast to LeveledUpgrade. MaxLevel becomes the largest Level
                // seen, whatever order the items arrive in.
                m_MaxLevel = Mathf.Max(m_MaxLevel, ((LeveledUpgrade)lUpgrade.Rewards[0]).Level);
            }
        }

        public StoreItem GetItemOfLevel(int lLevel)
        {
            // The requested level is clamped to 1..MaxLevel, so asking for MaxLevel + 1 returns
            // the top-level item instead of null. With MaxLevel 4, a request for level 5 yields
            // the level-4 item, which is how a maxed upgrade keeps its row.
            lLevel = Mathf.Clamp(lLevel, 1, m_MaxLevel);
            for(int i = 0, count = m_Items.Count; i < count; ++i)
            {
                if(((LeveledUpgrade)m_Items[i].Rewards[0]).Level == lLevel) {
                    return m_Items[i];
                }
            }

            // Returns null when no item has exactly the clamped level, for example when the store
            // skips a level.
            return null;
        }
        #endregion Group Accessors
    }
    #endregion Private Classes

    #region Main
    protected override void InitMenu()
    {
		// Sets the return target to MainMenu before the asynchronous build starts.
		OverrideReturnMenu( "MainMenu" );

        // The coroutine is started by name so OnDisable can stop it with the same string; renaming
        // the method means updating both strings.
        StartCoroutine("_DelayedInit");
    }

    void OnDisable()
    {
        // Stops a pending build if the menu is disabled while still waiting on the store fronts.
        // The loading indicator is left in whatever state it had.
        StopCoroutine("_DelayedInit");
    }

    private IEnumerator _DelayedInit()
    {
        m_LoadingIndicator.SetActive( true );
        // Polls once per frame until the store fronts have loaded.
        while(!StoreFrontManager.StoreFrontsReady) {
            yield return null;
        }
        m_LoadingIndicator.SetActive( false );

		// Read once per build, before any section is added, because DisplayLeveledUpgrade checks
		// it for every powerup.
		m_AllUpgradesUnlocked = SingletonMonoBehaviour<User>.Instance.HasUnlockedAllUpgrades();

        m_ListDisplay.ClearList();

        // The sections are appended in this order and each starts with its own header row, so the
        // on-screen order follows these calls.
        AddUtilities();
        AddPowerups();
        AddSpecials();

        // The display is refreshed once, after every row has been created.
        m_ListDisplay.RefreshDisplay();
    }
    #endregion Main

    #region Data Organization
    private void AddUtilities() {
        WideItemDisplay lBar = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as WideItemDisplay;
        lBar.InitAsHeader(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.upgrade_category_utilities));
        // Every Utilities item becomes a utility row, which shows an owned count next to its coin
        // price and uses UtilityPurchaseRequested as its action.
        StoreFront lStore = StoreFrontManager.GetStoreFront("Utilities");
        for (int i = 0, max = lStore.Items.Length; i < max; ++i) {
            AddNonProgress(lStore.Items[i], true);
        }
    }

    private void AddPowerups()
    {
        Debug.LogWarning("Creating item bar");
        WideItemDisplay lBar = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as WideItemDisplay;
        Debug.LogWarning("Initializing bar as header");
        lBar.InitAsHeader(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.upgrade_category_powerups));

        Debug.LogWarning("Getting store front.");
        StoreFront lStore = StoreFrontManager.GetStoreFront("Powerups");

        if(lStore != null)
        {
            Debug.LogWarning("Creating dictionary for upgradables.");
            // Recreated here, so rows from an earlier build are no longer mapped after a rebuild.
            m_Upgradables = new Dictionary<SelectableListItem, LeveledUpgradeGroup>();
            
            Debug.LogWarning("Displaying special case all upgrades item.");
            // The AllUpgrades item opens the section. If the store has none, AddNonProgress still
            // creates a row display but leaves it uninitialised.
            AddNonProgress(FindItemOfRewardType<AllUpgrades>(lStore.Items), false);

            // The surfboard row appears only when the summer world is enabled in the generator's
            // world config.
            if(SingletonMonoBehaviour<Generator>.Instance.WorldConfig.IsWorldEnabled(WorldsEnum.summer))
            {
                DisplayLeveledUpgrade<SurfboardUpgrade>(lStore.Items);
            }

            // Each call adds at most one row for that upgrade type, in the order listed. Types
            // with no costed items in the store add nothing.
            DisplayLeveledUpgrade<JumpWheelsUpgrade>(lStore.Items);
			DisplayLeveledUpgrade<McTrollT1Upgrade>(lStore.Items);
			DisplayLeveledUpgrade<TrollCopterUpgrade>(lStore.Items);
			DisplayLeveledUpgrade<GoldMagnetUpgrade>(lStore.Items);
			DisplayLeveledUpgrade<TrollJuiceUpgrade>(lStore.Items);
			DisplayLeveledUpgrade<GoldSacksUpgrade>(lStore.Items);
			DisplayLeveledUpgrade<IronRammerUpgrade>(lStore.Items);
			DisplayLeveledUpgrade<HelmetUpgrade>(lStore.Items);

            // The mystery box row closes the section and uses one-time purchase handling.
            AddNonProgress(FindItemOfRewardType<MysteryBox>(lStore.Items), false);
        }
        else
        {
			// When the Powerups front is missing, only the header is shown and m_Upgradables keeps
			// its previous value.
			Debug.Log("Error loading store front data.");
        }
    }

    private void AddSpecials() {
        WideItemDisplay lBar = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as WideItemDisplay;
        lBar.InitAsHeader(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.upgrades_tmp_dlcs));
        // Specials rows use one-time purchase handling, like the all-upgrades and mystery box
        // rows.
        StoreFront lStore = StoreFrontManager.GetStoreFront("Specials");

        for (int i = 0, max = lStore.Items.Length; i < max; ++i)
        {
            AddNonProgress(lStore.Items[i], false);
        }
    }

    /// <summary>
    /// Builds one row for an item without level progression. The display is created before the null
    /// check, so a null item still adds an uninitialised row. Utility items get
    /// UtilityPurchaseRequested and all others get OneTimePurchaseRequested. The price area then
    /// shows an owned count, a purchased state, a coin price or a store price.
    /// </summary>
    private void AddNonProgress(StoreItem lStoreItem, bool lIsUtility)
    {
        WideItemDisplay lItem = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as WideItemDisplay;
        if (lStoreItem != null)
        {
            GenericUpgradesItem lItemInfo = lStoreItem.Rewards[0] as GenericUpgradesItem;
            if(lIsUtility)
            {
                lItem.Init(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lItemInfo.GetNameLocalizationKey()),
                           SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lItemInfo.GetDescriptionLocalizationKey()),
                           lItemInfo.GetSpriteName(),
                           lStoreItem,
                           UtilityPurchaseRequested);
            }
            else
            {
                lItem.Init(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lItemInfo.GetNameLocalizationKey()),
                           SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lItemInfo.GetDescriptionLocalizationKey()),
                           lItemInfo.GetSpriteName(),
                           lStoreItem,
                           OneTimePurchaseRequested);
            }

            // For coin-priced items, utilities show their owned count with the price. Any
            // non-utility coin item is shown as bought once the user's mystery box flag is set;
            // otherwise it shows its coin price.
            if (lStoreItem.Costs[0] is CoinPackage)
            {
                if(lIsUtility)
                {
                   lItem.SetDataCount(SingletonMonoBehaviour<User>.Instance.GetUtilityCount(lItemInfo.GetType()), (lStoreItem.Costs[0] as CoinPackage).Coins);
                }
                else if(!lIsUtility && SingletonMonoBehaviour<User>.Instance.HasMysteryBoxUnlocked()) // Then the box has already been purchased.
                {
                    // Passing null puts the row into its purchased state.
                    lItem.SetDataRealMoney(null);
                }
                else
                {
                    lItem.SetSoftCost((lStoreItem.Costs[0] as CoinPackage).Coins);
                }
            }
            else
            {
                // A real-money item counts as owned when the purchase manager reports at least one
                // of the product, or when the user has unlocked all upgrades.
                if (InAppPurchaseManager.Instance.GetProductCount(lStoreItem.Costs[0] as InAppPurchaseCost) > 0 || SingletonMonoBehaviour<User>.Instance.HasUnlockedAllUpgrades())
                {
                    lItem.SetDataRealMoney(null);
                }
                else
                {
                    // The empty string shows a blank price while the store price is fetched. The
                    // callback later fills in the formatted cost, possibly after the other rows
                    // have been built.
                    lItem.SetDataRealMoney(string.Empty);
                    InAppPurchaseManager.Instance.GetCostOfItem(lStoreItem.Costs[0] as InAppPurchaseCost, delegate (string lCostString)
                    {
                        lItem.SetDataRealMoney(lCostString);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Adds one row for upgrade type T that shows the next level to buy and progress toward the
    /// group's top level, and registers the row in m_Upgradables. When all upgrades are unlocked,
    /// it first writes the top-level upgrade to the user and then builds the row from that.
    /// </summary>
    private void DisplayLeveledUpgrade<T>(StoreItem[] lItems) where T : LeveledUpgrade
    {
        Debug.Log("Displaying Leveled Upgrade: " + typeof(T).Name);
        LeveledUpgradeGroup lGroup = GetUpgradeGroup<T>(lItems);
        // An empty group, meaning no costed items of type T, adds no row.
        if(lGroup.GroupSize > 0)
        {
			T lCurrentUpgrade = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<T>();
            StoreItem lStoreItem = null;

			if( m_AllUpgradesUnlocked ) {
				// MaxLevel + 1 is clamped back to MaxLevel, so this fetches the top item. For
				// example, with MaxLevel 3 the level-3 item is saved as the user's upgrade and
				// then re-read, so the progress bar shows full.
				lStoreItem = lGroup.GetItemOfLevel( lGroup.MaxLevel + 1 );
				SingletonMonoBehaviour<User>.Instance.SetUpgrade(lStoreItem.Rewards[0] as LeveledUpgrade);
				lCurrentUpgrade = SingletonMonoBehaviour<User>.Instance.GetCurrentUpgrade<T>();
			}
			else {
				// With no current upgrade the row offers level 1; otherwise it offers the next
				// level. Once the user holds MaxLevel, that request clamps to the top item, so a
				// maxed upgrade still shows its last item.
				lStoreItem = lGroup.GetItemOfLevel(lCurrentUpgrade == null ? 1 : lCurrentUpgrade.Level + 1);
			}

			// lStoreItem is null when the group has no item at the requested level, and then no
			// row is added.
			if ( lStoreItem != null ) {
                WideItemDisplay lItem = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as WideItemDisplay;
                LeveledUpgrade lUpgradeInfo = lStoreItem.Rewards[0] as LeveledUpgrade;

                string lDescKey = lUpgradeInfo.GetDescriptionLocalizationKey();
                string lDescText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lDescKey);

                // For a maxed upgrade, the last character of the description key is read as a
                // level digit and incremented to pick the text for the level beyond. A key ending
                // in 3 becomes one ending in 4, and a key ending in 9 becomes one ending in 10,
                // since only that one character is replaced. The new text is used only if it is
                // non-empty and not "MISSING TEXT"; keys that do not end in a digit keep their
                // original text.
                if (SingletonMonoBehaviour<User>.Instance.UpgradeIsMaxedOut(lUpgradeInfo.NameKey)) {
                    int lDescLevel = 0;
                    // Is description localization key text of an incremented level? //
                    if (int.TryParse(lDescKey.Substring(lDescKey.Length - 1), out lDescLevel)) {
                        lDescKey = lDescKey.Substring(0, lDescKey.Length - 1) + (lDescLevel + 1).ToString();
                        string lTempDescText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lDescKey);
                        if (!String.IsNullOrEmpty(lTempDescText) && !lTempDescText.Equals("MISSING TEXT")) {
                            lDescText = lTempDescText;
                        }
                    }
                }
                    		
                    		
                lItem.Init(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lUpgradeInfo.GetNameLocalizationKey()),
                           lDescText,
                           lUpgradeInfo.GetSpriteName(),
                           lStoreItem,
                           UpgradePurchaseRequest);
                // Progress uses the level the user holds, not the level offered, so holding level
                // 2 of 4 shows 0.5. The coin price comes from the first cost, cast to CoinPackage.
                lItem.SetDataProgress(lGroup.GetProgress(lCurrentUpgrade == null ? 0 : lCurrentUpgrade.Level), (lStoreItem.Costs[0] as CoinPackage).Coins);
                // Dictionary.Add throws on a duplicate key; the row used here was created just
                // above.
                m_Upgradables.Add(lItem, lGroup);
            }
        }
    }

    /// <summary>
    /// Handles a tap on a leveled-upgrade row. On success it records the upgrade, refreshes gold
    /// and reinitialises the same row in place for the following level. If a coin-priced purchase
    /// fails, the user is offered the option to buy gold.
    /// </summary>
    public void UpgradePurchaseRequest(SelectableListItem lItem)
    {
        if (lItem.Data == null)
        {
            throw new NullReferenceException("You have created a Wide Item bar but not given it any object data.");
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);
        StoreItem lStoreItem = lItem.Data as StoreItem;
        // The purchase result arrives through this callback, and all later work depends on
        // lResult.
        StoreFrontManager.PurchaseItem(lStoreItem, (bool lResult) =>
        {
            if (lResult)
            {
                if(lStoreItem.Costs[0] is CoinPackage) {
					// Coins spent on upgrades are logged with the user for refund, as is a
					// coin-priced mystery box purchase.
					SingletonMonoBehaviour<User>.Instance.LogMoneyForUpgradeRefund((lStoreItem.Costs[0] as CoinPackage).Coins);
				}
                LeveledUpgrade lUpgradeInfo = lStoreItem.Rewards[0] as LeveledUpgrade;

				SingletonMonoBehaviour<User>.Instance.SetUpgrade( lUpgradeInfo );
                UpdateGold();

                WideItemDisplay lBarItem = lItem as WideItemDisplay;
                // Looks up the group that was registered for this row when it was built; the
                // dictionary indexer throws if the row is not in the map.
                LeveledUpgradeGroup lGroup = m_Upgradables[lItem];

                // Reaching the group's top level sets the maxed flag, which switches the row's
                // description to the next-level text.
                if (lUpgradeInfo.Level == lGroup.MaxLevel) {
                    SingletonMonoBehaviour<User>.Instance.SetUpgradeMaxedOut(lUpgradeInfo.NameKey);
                }
                
                if (lGroup != null)
                {
                    // GetItemOfLevel clamps this level, so after the top level is bought the row
                    // shows the top item again with full progress. For example, with MaxLevel 4,
                    // buying level 4 requests level 5, which clamps to 4, and progress becomes 4/4
                    // = 1.
                    int lLevelToShow = lUpgradeInfo.Level + 1;
                    lStoreItem = lGroup.GetItemOfLevel(lLevelToShow);
                    lUpgradeInfo = lStoreItem.Rewards[0] as LeveledUpgrade;

                    string lDescKey = lUpgradeInfo.GetDescriptionLocalizationKey();
                    string lDescText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lDescKey);

                    // Applies the same description-key increment that was used when the row was
                    // first built.
                    if(SingletonMonoBehaviour<User>.Instance.UpgradeIsMaxedOut(lUpgradeInfo.NameKey)) {
                        int lDescLevel = 0;
                        // Is description localization key text of an incremented level? //
                        if(int.TryParse(lDescKey.Substring(lDescKey.Length - 1), out lDescLevel)) {
                            lDescKey = lDescKey.Substring(0, lDescKey.Length - 1) + (lDescLevel + 1).ToString();
                            string lTempDescText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lDescKey);
                            if(!String.IsNullOrEmpty(lTempDescText) && !lTempDescText.Equals("MISSING TEXT")) {
                                lDescText = lTempDescText;
                            }
                        }
                    }

                    lBarItem.Init(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lUpgradeInfo.GetNameLocalizationKey()),
                                  lDescText,
                                  lUpgradeInfo.GetSpriteName(),
                                  lStoreItem,
                                  UpgradePurchaseRequest);

                    // lLevelToShow - 1 is the level just bought, which matches how progress is
                    // computed at build time.
                    lBarItem.SetDataProgress(lGroup.GetProgress(lLevelToShow - 1), (lStoreItem.Costs[0] as CoinPackage).Coins);
                }
                else
                {
                    throw new Exception("Unable to find associated group of powerups for list item.");
                }
            }
            else
            {
                // A failed real-money purchase shows no popup here.
                if (lStoreItem.Costs[0] is CoinPackage)
                {
                    MessagePopup.ShowYesNoMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_cannot_afford_title),
                                                   SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_cannot_afford_text),
                                                   SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_yes),
                                                   SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_no),
                                                   delegate(bool lConfirm)
                                                   {
                                                       if (lConfirm)
                                                       {
                                                           BuyGoldPressed();
                                                       }
                                                   });
                }
            }
        });
    }

    /// <summary>
    /// Handles a tap on a utility row. On success it refreshes gold and the row's owned count with
    /// its coin price, and the first cost is cast to CoinPackage.
    /// </summary>
    public void UtilityPurchaseRequested(SelectableListItem lItem)
    {
        if (lItem.Data == null)
        {
            throw new NullReferenceException("You have created a Wide Item bar but not given it any object data.");
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);
        StoreItem lStoreItem = lItem.Data as StoreItem;
        StoreFrontManager.PurchaseItem(lStoreItem, (bool lResult) =>
        {
            if (lResult)
            {
                UpdateGold();
                WideItemDisplay lBarItem = lItem as WideItemDisplay;
                GenericUpgradesItem lUtilityInfo = lStoreItem.Rewards[0] as GenericUpgradesItem;                
                // The owned count is looked up by the reward's runtime type.
                lBarItem.SetDataCount(SingletonMonoBehaviour<User>.Instance.GetUtilityCount(lUtilityInfo.GetType()), (lStoreItem.Costs[0] as CoinPackage).Coins);
            }
            else
            {
                if (lStoreItem.Costs[0] is CoinPackage)
                {
                    MessagePopup.ShowYesNoMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_cannot_afford_title),
                                                  SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_cannot_afford_text),
                                                  SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_yes),
                                                  SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_no),
                                                  delegate(bool lConfirm)
                                                  {
                                                      if (lConfirm)
                                                      {
                                                          BuyGoldPressed();
                                                      }
                                                  });
                }
            }
        });
    }

    /// <summary>
    /// Handles one-time items: all upgrades, the mystery box and specials. On success it marks the
    /// row as purchased.
    /// </summary>
    public void OneTimePurchaseRequested(SelectableListItem lItem)
    {
        if (lItem.Data == null)
        {
            throw new NullReferenceException("You have created a Wide Item bar but not given it any object data.");
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);
        StoreItem lStoreItem = lItem.Data as StoreItem;
        StoreFrontManager.PurchaseItem(lStoreItem, (bool lResult) =>
        {
            if (lResult)
            {
                WideItemDisplay lBarItem = lItem as WideItemDisplay;
                lBarItem.SetDataRealMoney(null);
                // Only a coin-priced mystery box is logged for upgrade refund.
                if (lStoreItem.Rewards[0] is MysteryBox && lStoreItem.Costs[0] is CoinPackage)
                {
					SingletonMonoBehaviour<User>.Instance.LogMoneyForUpgradeRefund((lStoreItem.Costs[0] as CoinPackage).Coins);
                }
				if( lStoreItem.Rewards[0] is AllUpgrades ) {
					// Buying AllUpgrades restarts the whole build, so once the store fronts are
					// ready every leveled row is rebuilt at its top level.
					InitMenu();
				}
                UpdateGold();
            }
            else
            {
                if (lStoreItem.Costs[0] is CoinPackage)
                {
                    MessagePopup.ShowYesNoMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_cannot_afford_title),
                                                  SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_cannot_afford_text),
                                                  SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_yes),
                                                  SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_no),
                                                  delegate(bool lConfirm)
                                                  {
                                                      if (lConfirm)
                                                      {
                                                          BuyGoldPressed();
                                                      }
                                                  });
                }
            }
        });
    }

    /// <summary>
    /// Builds a fresh group from every item whose first reward is of type T; AddItem drops costless
    /// and duplicate items. The group is not cached, so each call rescans the whole array.
    /// </summary>
    private LeveledUpgradeGroup GetUpgradeGroup<T>(StoreItem[] lItems)
    {
		LeveledUpgradeGroup lGroup = new LeveledUpgradeGroup();
		for( int i = 0, count = lItems.Length; i < count; ++i ) {
			if( lItems[i].Rewards[0] is T ) {
                lGroup.AddItem(lItems[i]);
			}
		}
		return lGroup;
    }

    /// <summary>
    /// Returns the first item whose first reward is of type T, or null if there is none; later
    /// matches are ignored.
    /// </summary>
    private StoreItem FindItemOfRewardType<T>(StoreItem[] lItems)
    {        
        for (int i = 0, count = lItems.Length; i < count; ++i)
        {
            if (lItems[i].Rewards[0] is T)
            {
                return lItems[i];
            }
        }
        return null;       
    }
    #endregion Data Organization
}
