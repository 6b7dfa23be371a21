/*
 * Keeps the store front data passed to SetStoreFrontData in static state and turns purchases into
 * player rewards. PurchaseItem looks only at an item's first cost. Coin prices are spent from the
 * user's gold, and on success OnItemPurchased passes every reward to RewardPurchase. In-app prices
 * go through InAppPurchaseManager, using handlers that remove themselves once an outcome arrives.
 * RewardPurchase chooses a branch by reward type, then unlocks or grants the reward and logs
 * metrics. The lookup and cost helpers find a front by name through GetStoreFront and read each
 * item's first reward and first cost, so they find nothing until SetStoreFrontData has run.
 */
using System;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace.StoreItems;
using UnityEngine;

public static class StoreFrontManager
{
    /// <summary>
    /// Set only by SetStoreFrontData; nothing in this class clears it.
    /// </summary>
    private static bool m_StoreFrontsReady = false;
    public static bool StoreFrontsReady
    {
        get { return m_StoreFrontsReady; }
    }

    /// <summary>
    /// Stays null until SetStoreFrontData runs; until then GetStoreFront logs a warning and returns
    /// null.
    /// </summary>
    private static EvneDor.Store.Core.StoreFront[] m_StoreFronts = null;

    public static StoreFront GetStoreFront(string lStoreFrontName)
    {
        if (m_StoreFronts != null)
        {
            for (int i = 0; i < m_StoreFronts.Length; i++)
            {
                // Names are compared case-insensitively and the first match wins, so "characters"
                // finds a front named "Characters".
                if (m_StoreFronts[i].Name.Equals(lStoreFrontName, StringComparison.OrdinalIgnoreCase))
                {
                    return m_StoreFronts[i];
                }
            }
        }
        else
        {
            Debug.LogWarning("STORE FRONTS ARE NULL");
        }
        return null;
    }


    public static void SetStoreFrontData(EvneDor.Store.Core.StoreFront[] lStoreFronts)
    {
        Debug.Log("SetStoreFrontData called with store fronts: " + (lStoreFronts == null ? "NULL" : lStoreFronts.Length.ToString()));

        m_StoreFronts = lStoreFronts;
        // The flag is set even when lStoreFronts is null, so it means the data call has happened,
        // not that any front exists.
        m_StoreFrontsReady = true;
    }

    public static void PurchaseItem(StoreItem lStoreItem, Action<bool> lCallback)
    {
        // Only Costs[0] decides the payment route, and an empty Costs array throws here. If the
        // first cost is neither CoinPackage nor InAppPurchaseCost, both branches are skipped and
        // lCallback is never invoked.
        if (lStoreItem.Costs[0] is CoinPackage)
        {
            int cost = ((CoinPackage)lStoreItem.Costs[0]).Coins;
            // Rewards are granted only when TrySpendGold reports that the gold was spent;
            // lCallback receives the same result either way.
            bool result = SingletonMonoBehaviour<User>.Instance.TrySpendGold(cost);

            if(result)
            {
                OnItemPurchased(lStoreItem);
            }

            lCallback.Invoke(result);
        }
        else if (lStoreItem.Costs[0] is InAppPurchaseCost)
        {
            // Without internet no purchase is attempted, and closing the popup with its button
            // reports false.
            if(!GameController.Instance.HasInternet)
            {
                MessagePopup.ShowMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_error), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_product_unavailable), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_ok), () => { if (lCallback != null) lCallback.Invoke(false); });

                return;
            }


            InAppPurchaseCost inAppPurchaseCost = (InAppPurchaseCost)lStoreItem.Costs[0];

            // Both delegates are declared as null first so that each one can refer to the other.
            // Whichever outcome arrives first then detaches both, so no handler stays attached.
            InAppPurchaseManager.PurchaseFailureDelegate failureDelegate = null;
            InAppPurchaseManager.PurchaseSuccessDelegate successDelegate = null;
            successDelegate = delegate (string lProductId, string lCountryCode, double lPriceInLocalCurrency, string lReceipt, string lSignature)
            {
                // Success events for other products are ignored and leave both handlers attached,
                // so another product completing first doesn't end this purchase.
                if (InAppPurchaseManager.Instance.MatchesProductId(lProductId, inAppPurchaseCost))
                {
                    InAppPurchaseManager.Instance.OnPurchaseSuccess -= successDelegate;
                    InAppPurchaseManager.Instance.OnPurchaseFailure -= failureDelegate;
                    lCallback.Invoke(true);
                }
            };
            InAppPurchaseManager.Instance.OnPurchaseSuccess += successDelegate;

            // A failure carries no product id, so any failure raised while this purchase is
            // pending detaches both handlers and reports false.
            failureDelegate = delegate ()
            {
                InAppPurchaseManager.Instance.OnPurchaseFailure -= failureDelegate;
                InAppPurchaseManager.Instance.OnPurchaseSuccess -= successDelegate;
                lCallback.Invoke(false);
            };
            // Both handlers are attached before PerformPurchase, so an outcome raised during that
            // call is still caught.
            InAppPurchaseManager.Instance.OnPurchaseFailure += failureDelegate;

            InAppPurchaseManager.Instance.PerformPurchase(inAppPurchaseCost);
        }
    }

    //Handles and determines what action to take when items are purchased from the store
    public static void OnItemPurchased(StoreItem lStoreItem)
    {
        Debug.Log("OnItemPurchased called for item: " + lStoreItem.Name);

        // Rewards are granted in array order. A reward that RewardPurchase can't place throws and
        // stops the loop, and the rewards granted before it stay granted.
        for (int i = 0; i < lStoreItem.Rewards.Length; i++)
        {
            RewardPurchase(lStoreItem.Rewards[i]);
        }
        
    }

    /// <summary>
    /// Branches are tried in the order written and the first type match returns, so a reward that
    /// matches an earlier test never reaches a later one. A reward that matches no branch reaches
    /// the exception at the end.
    /// </summary>
    public static void RewardPurchase(StoreRewardPackage lReward)
    {
        // A null lReward throws here, at GetType, before any branch is tried.
        Debug.Log("Rewarding item: " + lReward.GetType());

        // A TrolleyPart that is none of the four subtypes below leaves this branch without
        // returning and reaches the exception at the end.
        if (lReward is TrolleyPart)
        {
            TrolleyPart trolleyPart = lReward as TrolleyPart;
            
            // Each part branch logs a named event with the part ID, logs a Google event under
            // "IAP_Soft", then unlocks that ID in TrolleyConfiguration.
            if (trolleyPart is TrolleyBody)
            {
                MetricsManager.LogEventWithParameters("TrolleyBody Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "Part ID", trolleyPart.ID } }, false);
                MetricsManager.LogGoogleEvent("IAP_Soft", "Body:" + trolleyPart.ID, 1);
                TrolleyConfiguration.UnlockBody(trolleyPart.ID);
                return;
            }

            if (trolleyPart is TrolleyWheels)
            {
                MetricsManager.LogEventWithParameters("TrolleyWheels Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "Part ID", trolleyPart.ID } }, false);
                MetricsManager.LogGoogleEvent("IAP_Soft", "Wheels:" + trolleyPart.ID, 1);
                TrolleyConfiguration.UnlockWheel(trolleyPart.ID);
                return;
            }

            if (trolleyPart is TrolleyRear)
            {
                MetricsManager.LogEventWithParameters("TrolleyRear Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "Part ID", trolleyPart.ID } }, false);
                MetricsManager.LogGoogleEvent("IAP_Soft", "Accessory:" + trolleyPart.ID, 1);
                TrolleyConfiguration.UnlockRear(trolleyPart.ID);
                return;
            }

            //This must be an accessory
            if (trolleyPart is TrolleyAccessory)
            {
                MetricsManager.LogEventWithParameters("TrolleyAccessory Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "Part ID", trolleyPart.ID } }, false);
                MetricsManager.LogGoogleEvent("IAP_Soft", "Accessory:" + trolleyPart.ID, 1);
                TrolleyConfiguration.UnlockAccessory(trolleyPart.ID);
                return;
            }
        }
        else if (lReward is CharacterRewardPackage)
        {
            CharacterRewardPackage characterPackage = lReward as CharacterRewardPackage;
            // UnlockCharacter receives the name as given, including "all". The case-insensitive
            // check below then adds the gold refund and the real-money metrics for the
            // all-characters pack.
            SingletonMonoBehaviour<User>.Instance.UnlockCharacter(characterPackage.Character);
            
            if (characterPackage.Character.Equals("all", StringComparison.OrdinalIgnoreCase))
            {
                SingletonMonoBehaviour<User>.Instance.RefundGoldFromCharactersPurchase();
                MetricsManager.LogEvent("AllCharacters Purchased", false, true);
                MetricsManager.LogGoogleEvent("IAP_Real", "AllCharacters", 1);
            }
            else
            {
                MetricsManager.LogGoogleEvent("IAP_Soft", "Character:" + characterPackage.Character, 1);
                MetricsManager.LogEventWithParameters("Character Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "Character", characterPackage.Character } }, false);
            }

            return;
        }
        else if (lReward is LeveledUpgrade)
        {
            LeveledUpgrade upgradePackage = lReward as LeveledUpgrade;
            SingletonMonoBehaviour<User>.Instance.SetUpgrade(upgradePackage);
            MetricsManager.LogEventWithParameters("Incremental Upgrade Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "Upgrade", upgradePackage.NameKey } }, false);
            MetricsManager.LogGoogleEvent("IAP_Soft", "Upgrade:" + upgradePackage.NameKey, 1);
            return;
        }
        else if (lReward is WorldRewardPackage)
        {
            WorldRewardPackage worldPackage = lReward as WorldRewardPackage;

            // Enum.Parse is case-sensitive here. It throws ArgumentException when NameKey isn't a
            // WorldsEnum member name, and this happens before anything is unlocked.
            WorldsEnum world = (WorldsEnum)Enum.Parse(typeof(WorldsEnum), worldPackage.NameKey);
            SingletonMonoBehaviour<User>.Instance.UnlockWorld(world);

            // The all-worlds pack also refunds gold through RefundGoldFromWorldsPurchase and is
            // logged under "IAP_Real".
            if (world == WorldsEnum.all)
            {
                User.Instance.RefundGoldFromWorldsPurchase();
                MetricsManager.LogEvent("AllWorlds Purchased", false, true);
                MetricsManager.LogGoogleEvent("IAP_Real", "AllWorlds", 1);
            }
            else
            {
                MetricsManager.LogEventWithParameters("World Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "World", worldPackage.NameKey } }, false);
                MetricsManager.LogGoogleEvent("IAP_Soft", "World:" + worldPackage.NameKey, 1);
            }
            return;
        }
        else if (lReward is PhilosophersStoneRewardPackage || lReward is MysteryBox || lReward is HolyGrailRewardPackage)
        {
            // All three types are recorded through RecordOneTimePurchase; only the metric name and
            // category differ between them.
            SingletonMonoBehaviour<User>.Instance.RecordOneTimePurchase(lReward as GenericUpgradesItem);
            if (lReward is PhilosophersStoneRewardPackage)
            {
                MetricsManager.LogEvent("PhilosophersStone Purchased", false, true);
                MetricsManager.LogGoogleEvent("IAP_Real", "PhilosophersStone", 1);
            }
            else if (lReward is MysteryBox)
            {
                MetricsManager.LogEvent("MysteryBox Purchased", false, true);
                MetricsManager.LogGoogleEvent("IAP_Soft", "MysteryBox", 1);
            }
            else if (lReward is HolyGrailRewardPackage)
            {
                MetricsManager.LogEvent("HolyGrail Purchased", false, true);
                MetricsManager.LogGoogleEvent("IAP_Real", "HolyGrail", 1);
            }
            return;
        }
        else if (lReward is AllUpgrades)
        {
            //Give player a Mystery Box
            RewardPurchase(new MysteryBox());

            // The Mystery Box is granted by the recursive call before this line, so it is recorded
            // and logged as its own reward before all upgrades are unlocked and their gold is
            // refunded.
            SingletonMonoBehaviour<User>.Instance.UnlockAllUpgrades();
            SingletonMonoBehaviour<User>.Instance.RefundGoldFromUpgradePurchase();
            MetricsManager.LogEvent("AllUpgrades Purchased", false, true);
            MetricsManager.LogGoogleEvent("IAP_Real", "AllUpgrades", 1);

            return;
        }
        else if (lReward is GenericUpgradesItem)
        {
            // Reached only by a GenericUpgradesItem that no earlier branch caught; its NameKey is
            // used as the metric ID.
            SingletonMonoBehaviour<User>.Instance.UtilityPurchased(lReward as GenericUpgradesItem);
            string ID = (lReward as GenericUpgradesItem).NameKey;
            MetricsManager.LogEventWithParameters("Upgrade Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "ID", ID } }, false);
            MetricsManager.LogGoogleEvent("IAP_Soft", "Powerup:" + ID, 1);
            return;
        }
        else if (lReward is GoldRewardPackage)
        {
            // The amount is logged as a decimal string, so 500 gives the Google label "Gold:500".
            int goldAmount = (lReward as GoldRewardPackage).GoldAmount;

            SingletonMonoBehaviour<User>.Instance.AddGold(goldAmount);
            MetricsManager.LogEventWithParameters("Gold Purchased", new System.Collections.Generic.Dictionary<string, string>() { { "Amount", goldAmount + "" } }, false);
            MetricsManager.LogGoogleEvent("IAP_Real", "Gold:" + goldAmount, 1);
            return;
        }

        // Serialise is called only to put the unmatched reward into the exception message.
        throw new Exception("Unhandled Reward Exception: RewardPurchase failed to resolve the reward response for reward:" + lReward.Serialise());
    }

    /// <summary>
    /// Searches the "Characters" front and expects each item's first reward to be a
    /// CharacterRewardPackage. Names are mapped to CharacterEnum through User.GetCharacterEnum, and
    /// the first item that maps to lCharacter is returned, or null when none does.
    /// </summary>
    public static CharacterRewardPackage GetCharacter(CharacterEnum lCharacter)
    {
        StoreFront frontRef = GetStoreFront("Characters");

        EvneDor.MiderelTrollRace.StoreItems.CharacterRewardPackage charPackage = null; 

        for (int i = 0; i < frontRef.Items.Length; i++)
        {
            charPackage = frontRef.Items[i].Rewards[0] as EvneDor.MiderelTrollRace.StoreItems.CharacterRewardPackage;

            if (SingletonMonoBehaviour<User>.Instance.GetCharacterEnum(charPackage.Character) == lCharacter)
            {
                return charPackage;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the same-named LeveledUpgrade at exactly lUpgradeValue, otherwise a fallback,
    /// otherwise null, which is also the result when the Powerups front is missing. NameKey is
    /// compared case-sensitively.
    /// </summary>
    public static LeveledUpgrade GetUpgradeItem(string lNameKey, int lUpgradeValue)
    {
        Debug.Log("Looking for upgrade item: " + lNameKey + " at level " + lUpgradeValue);

        LeveledUpgrade closestMatchingValueFound = null;

        StoreFront frontRef = GetStoreFront("Powerups");
        if (frontRef != null)
        {
            for (int i = 0; i < frontRef.Items.Length; i++)
            {
                if (frontRef.Items[i].Rewards[0] is LeveledUpgrade)
                {
                    LeveledUpgrade upgradePackage = frontRef.Items[i].Rewards[0] as LeveledUpgrade;

                    if (upgradePackage.NameKey.Equals(lNameKey))
                    {
                        if (upgradePackage.Level == lUpgradeValue)
                        {
                            return upgradePackage;
                        }
                        else
                        {
                            // && binds tighter than ||, so the first same-named item that isn't an
                            // exact match is always taken, then replaced only by a higher level
                            // that is still below lUpgradeValue. Asking for level 4 with items at
                            // levels 1, 2 and 5 in that order takes 1, moves to 2, rejects 5 and
                            // returns level 2.
                            if(closestMatchingValueFound == null || upgradePackage.Level > closestMatchingValueFound.Level && upgradePackage.Level < lUpgradeValue)
                            {
                                closestMatchingValueFound = upgradePackage;
                            }
                        }
                    }
                }
            }
        }
        Debug.Log("Unable to find matching value, did we get anything close? " + (closestMatchingValueFound == null?"Nope, nothing":"Yes we came close with level: " + closestMatchingValueFound.Level));

        return closestMatchingValueFound;
    }

    /// <summary>
    /// Returns the coin price of the first world whose NameKey matches case-insensitively. It
    /// returns 0 when the front is missing, when no name matches, or when the matched item's first
    /// cost isn't coins. Each item's first reward is expected to be a WorldRewardPackage.
    /// </summary>
    public static int GetCostOfWorld(string lWorldName)
    {
        StoreFront frontRef = GetStoreFront("Worlds");
        if (frontRef != null)
        {
            for (int i = 0; i < frontRef.Items.Length; i++)
            {
                WorldRewardPackage worldPackage = frontRef.Items[i].Rewards[0] as WorldRewardPackage;

                if (worldPackage.NameKey.Equals(lWorldName, StringComparison.OrdinalIgnoreCase))
                {
                    if (frontRef.Items[i].Costs.Length > 0 && frontRef.Items[i].Costs[0] is CoinPackage)
                    {
                        return ((CoinPackage)frontRef.Items[i].Costs[0]).Coins;
                    }
                    // The search stops at the first name match even if that item has no coin
                    // price, so a later item with the same name is never checked.
                    break;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Same lookup as GetCostOfWorld, but over the "Characters" front, matching
    /// CharacterRewardPackage.Character case-insensitively.
    /// </summary>
    public static int GetCostOfCharacter(string lCharacter)
    {
        StoreFront frontRef = GetStoreFront("Characters");
        if (frontRef != null)
        {
            for (int i = 0; i < frontRef.Items.Length; i++)
            {
                CharacterRewardPackage charPackage = frontRef.Items[i].Rewards[0] as CharacterRewardPackage;

                if (charPackage.Character.Equals(lCharacter, StringComparison.OrdinalIgnoreCase))
                {
                    if (frontRef.Items[i].Costs.Length > 0 && frontRef.Items[i].Costs[0] is CoinPackage)
                    {
                        return ((CoinPackage)frontRef.Items[i].Costs[0]).Coins;
                    }
                    break;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Adds the coin costs of every same-named LeveledUpgrade at or below lUpgradeLevel, in any
    /// order and counting duplicates. With levels 1, 2 and 3 costing 100, 200 and 400, level 2
    /// gives 300; items with non-coin costs add nothing.
    /// </summary>
    public static int GetCostOfUpgradesToLevel(string lNameKey, int lUpgradeLevel)
    {
        int cost = 0;
        StoreFront frontRef = GetStoreFront("Powerups");
        if (frontRef != null)
        {
            for (int i = 0; i < frontRef.Items.Length; i++)
            {
                if (frontRef.Items[i].Rewards[0] is LeveledUpgrade)
                {
                    LeveledUpgrade upgradePackage = frontRef.Items[i].Rewards[0] as LeveledUpgrade;

                    if (upgradePackage.NameKey.Equals(lNameKey) && upgradePackage.Level <= lUpgradeLevel)
                    {
                        if (frontRef.Items[i].Costs.Length > 0 && frontRef.Items[i].Costs[0] is CoinPackage)
                        {
                            cost += ((CoinPackage)frontRef.Items[i].Costs[0]).Coins;
                        }
                    }
                }
            }
        }
        return cost;
    }

}
