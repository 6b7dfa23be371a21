using System;
using System.Collections.Generic;
using UnityEngine;
using EvneDor;
using System.Linq;
using EvneDor.Store.Core;
using System.Text;
using Unibill;

#if UNITY_ANDROID
public class GooglePlayInAppPurchasePlatform : GenericInAppPurchasePlatform {
	public static bool UseVerification = true;
	
	public override bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost) {
		return productId == inAppPurchaseCost.GooglePlay;
	}

	public override bool CanMakePurchases() {
		return Unibiller.Initialised;
	}

	public override void Prepare(StoreFront[] StoreFronts) {
		List<InAppPurchaseCost> lIAPCosts = new List<InAppPurchaseCost>();
		for(int lStoreFrontCounter = 0; lStoreFrontCounter < StoreFronts.Length; lStoreFrontCounter++) {
			for(int lStoreItemCounter = 0; lStoreItemCounter < StoreFronts[lStoreFrontCounter].Items.Length; lStoreItemCounter++) {
				for(int lStoreCostCounter = 0; lStoreCostCounter < StoreFronts[lStoreFrontCounter].Items[lStoreItemCounter].Costs.Length; lStoreCostCounter++) {
					InAppPurchaseCost iap = StoreFronts[lStoreFrontCounter].Items[lStoreItemCounter].Costs[lStoreCostCounter] as InAppPurchaseCost;
					if(iap != null) {
						lIAPCosts.Add(iap);
					}
				}
			}
		}
		
		Prepare(lIAPCosts.ToArray());
	}
	
	private Action<UnibillState> m_onBillerReady;	// to save shitposting event chains all over the class, store its value here.
	private Action<PurchaseEvent> m_onPurchaseCompleteEvent;	// to save shitposting event chains all over the class

	public override void Prepare(InAppPurchaseCost[] inAppPurchaseCosts) {
		preparationIsComplete = false;

		Debug.Log("[InAppPurchase] Starting to populate PurchasableItems list for Unibill");
		List<ProductDefinition> lIAPItems = new List<ProductDefinition>();

		for(int i = 0; i < inAppPurchaseCosts.Length; i++) {

			ProductDefinition productDef = new ProductDefinition(inAppPurchaseCosts[i].GooglePlay, inAppPurchaseCosts[i].IsNonConsumable ? PurchaseType.NonConsumable : PurchaseType.Consumable);

			lIAPItems.Add(productDef);
		}

		m_onBillerReady = m_onBillerReady ?? ((UnibillState state) => {	// lazily only create this delegate instance once
			if(state == UnibillState.SUCCESS	||	state == UnibillState.SUCCESS_WITH_ERRORS) {
				Debug.Log("[InAppPurchase] Unibill succesfully started " + (state == UnibillState.SUCCESS_WITH_ERRORS ? "with errors" : "without errors"));
			
				m_onPurchaseCompleteEvent = m_onPurchaseCompleteEvent ?? ((PurchaseEvent e) => {	// lazily only create this delegate instance once

						string receipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(e.Receipt));

						if(!UseVerification) {
							FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol, (double)e.PurchasedItem.priceInLocalCurrency, receipt, null);
						}
						else {
							EvneDor.SimpleIAP.SimpleVerification.VerifyGooglePlayReceipt verifyRequest = new EvneDor.SimpleIAP.SimpleVerification.VerifyGooglePlayReceipt(receipt);
							verifyRequest.selnorelRequestCompleteCallback = delegate(SelnoRelRequest req) {
								if(req.selnorelError != null) {
									if(req.selnorelError is EvneDor.SelnorelNetworkAccessError) {
										Debug.Log("[InAppPurchase] Unable to reach server for Google verification, giving benefit of the doubt.");
										FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol, (double)e.PurchasedItem.priceInLocalCurrency, receipt, null);
									}
									else {
										Debug.Log("[InAppPurchase] Google purchase failure - receipt rejected by SelnoRel verification server.");
										FirePurchaseFailureEvent();
									}
								}
								else {
									if(verifyRequest.IsConfirmedAndProperlySigned ?? false) {
										Debug.Log("[InAppPurchase] Google Receipt verified, is valid, signing also valid.");
										FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol, (double)e.PurchasedItem.priceInLocalCurrency, receipt, null);
									}
									else {
										Debug.Log("[InAppPurchase] Google purchase failure - receipt verification check is not properly signed (or is invalid receipt).");
										FirePurchaseFailureEvent();
									}
								}
							};
							
							SingletonMonoBehaviour<GameController>.Instance.SelnoRelter.Send(verifyRequest, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });
						}
				});
				
				Unibiller.onPurchaseCompleteEvent -= m_onPurchaseCompleteEvent;	// remove any previously added callbacks.
				Unibiller.onPurchaseCompleteEvent += m_onPurchaseCompleteEvent;

				Unibiller.onPurchaseCancelled += (PurchasableItem item) => {
					FirePurchaseFailureEvent();
				};
				Unibiller.onPurchaseFailed += (PurchasableItem item) => {
					FirePurchaseFailureEvent();
				};

				FirePreparationCompleteEvent();
			}
			else {
				Debug.Log("[InAppPurchase] Unibill failed to initialise, check logs for details. OnPreparationComplete will never be called.");
			}
		});

		Unibiller.onBillerReady -= m_onBillerReady;	// remove any previously added callbacks.
		Unibiller.onBillerReady += m_onBillerReady;

		Debug.Log("[InAppPurchase] Initialising Unibiller...");
		Unibiller.Initialise(lIAPItems);
	}
	
	public override string GetCostOfItem(InAppPurchaseCost InAppPurchase) {
		foreach(PurchasableItem item in Unibiller.AllPurchasableItems) {
			if(item.Id == InAppPurchase.GooglePlay) {
				return item.localizedPriceString;
			}
		}
		
		Debug.Log("[InAppPurchase] No such GooglePlay Purchase: '" + InAppPurchase.GooglePlay + "'");
		return "ERROR";
	}
	
	protected override void PrePreparationUpdate() {
	
	}
	
	protected override void PostPreparationUpdate() {
		
	}

	public override void PerformPurchase(InAppPurchaseCost InAppPurchase) {
		if(preparationIsComplete) {
			Unibiller.initiatePurchase(InAppPurchase.GooglePlay, string.Empty);
		}
		else {
			Debug.Log("[InAppPurchase] PerformPurchase called before store is fully prepared.");
		}
	}

	public override int GetProductCount(InAppPurchaseCost lCost) {
		return Unibiller.GetPurchaseCount(lCost.GooglePlay);
	}
}
#endif
