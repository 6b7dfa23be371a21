/*
 * Purchase platform that completes everything at once. Both Prepare overloads ignore their input,
 * mark preparation complete and fire the completion event. Every cost reads as the localised free
 * text. Each purchase reports success immediately, keyed by the GooglePlay id.
 */
using UnityEngine;
using System;

using EvneDor.Store.Core;

public class FreePurchaseProvider : GenericInAppPurchasePlatform {

	public override bool MatchesProductId( string productId, InAppPurchaseCost inAppPurchaseCost ) {
		// Products match on the GooglePlay id only, so a cost whose GooglePlay id differs from
		// productId never matches.
		return productId.Equals( inAppPurchaseCost.GooglePlay );
	}

	public override bool CanMakePurchases()
	{
		return true;
	}

	public override void Prepare( StoreFront[] StoreFronts )
	{
        preparationIsComplete = true;

        FirePreparationCompleteEvent();
	}

    public override void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
    {
        preparationIsComplete = true;

        FirePreparationCompleteEvent();
    }

	public override string GetCostOfItem( InAppPurchaseCost InAppPurchase )
	{
		if ( LocalisationManager.Instance != null ) {
			return LocalisationManager.Instance.GetLocalisation( LocalisationEnum.free );
		}
		else {
			// Fallback text used when no LocalisationManager instance exists.
			return "IAP";
		}
	}

	public override void GetCostOfItem( InAppPurchaseCost InAppPurchase, Action<string> onCostStringReady )
	{
		// The callback runs synchronously inside this call; a null callback means nothing happens.
		if ( onCostStringReady != null ) {
			onCostStringReady(  GetCostOfItem( InAppPurchase ) );
		}
	}

	protected override void PrePreparationUpdate() {
	}

	protected override void PostPreparationUpdate() {
	}

	public override void PerformPurchase( InAppPurchaseCost InAppPurchase ) {
		// Success is raised before PerformPurchase returns, with country "NONE", price 0 and empty
		// receipt and signature.
		FirePurchaseSuccessEvent( InAppPurchase.GooglePlay, "NONE", 0, string.Empty, string.Empty );
	}

} // class
