/*
 * Runs the purchase manager end to end. It prepares the given store fronts, picks the first in-app
 * cost that has an iOS id and asks for its price. Once the price string arrives, it logs it,
 * starts the purchase and then attaches logging handlers for success and failure.
 */
using System;
using UnityEngine;

using EvneDor.Store.Core;

public class InAppPurchaseTest {

    public static void TestStoreItemInfoFetch(StoreFront[] storeFronts) {

		InAppPurchaseManager.Instance.Prepare( storeFronts );

        // This is null when no store front holds an InAppPurchaseCost with a non-empty iOS id.
        InAppPurchaseCost myItemToPurchase = GetFirstCostItem(storeFronts);

        InAppPurchaseManager.Instance.GetCostOfItem(myItemToPurchase, (string costString) => {

			Debug.Log("Purchasing Item " + myItemToPurchase.iOS + " for " + costString);

			InAppPurchaseManager.Instance.PerformPurchase( myItemToPurchase );

			// Handlers are added only after PerformPurchase has been called, and again on every
			// call of this method. They therefore see only events raised after that point.
			InAppPurchaseManager.Instance.OnPurchaseSuccess += (string itemId, string countryCode, double price, string receipt, string signature) =>
			{
				Debug.Log("Item " + itemId + " purchased successfully!");
				Debug.Log("Receipt (20chars): " + receipt.Substring(0,20));
			};

			InAppPurchaseManager.Instance.OnPurchaseFailure += () =>
			{
				Debug.Log("Item Purchase Failed.");
			};
        });
    }

    /// <summary>
    /// Walks the store fronts, then each front's items, then each item's costs, in array order. It
    /// returns the first InAppPurchaseCost with a non-empty iOS id, or null if there is none.
    /// </summary>
    private static InAppPurchaseCost GetFirstCostItem(StoreFront[] StoreFronts) {
        for (int storeIndex = 0; storeIndex < StoreFronts.Length; storeIndex++)
        {
            for (int lineItemIndex = 0; lineItemIndex < StoreFronts[storeIndex].Items.Length; lineItemIndex++)
            {
                for (int purchCostIndex = 0; purchCostIndex < StoreFronts[storeIndex].Items[lineItemIndex].Costs.Length; purchCostIndex++)
                {
                    StoreCostPackage storeCost = StoreFronts[storeIndex].Items[lineItemIndex].Costs[purchCostIndex];
                    if (storeCost is InAppPurchaseCost) {
                        if (!String.IsNullOrEmpty(((InAppPurchaseCost)storeCost).iOS)) {
                            return (InAppPurchaseCost)storeCost;
                        }
                    }
                }
            }
        }
        return null;
    }
}
