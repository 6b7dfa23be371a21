using System.Collections.Generic;
using UnityEngine;
using EvneDor.Store.Core;

public class InAppPurchaseRewardManager : SingletonMonoBehaviour<InAppPurchaseRewardManager> {

	public delegate void RewardRedemptpionHandlerDelegate(StoreItem storeItem);
	public event RewardRedemptpionHandlerDelegate RewardRedemptpionHandler;
	
	private Dictionary<string, StoreItem> m_RewardMappings;		// key is productId

	void PurchaseSuccessCallback(string productId, string countryCode, double price, string receipt, string signature) {

		if(m_RewardMappings == null) {
			Debug.LogError("Unable to process purchase response. m_RewardMappings is null!");
			return;
		}
		else if(RewardRedemptpionHandler == null) {
			Debug.LogError("Unable to process purchase response. RewardRedemptionHandler is null");
			return;
		}

		StoreItem item;
		if(m_RewardMappings.TryGetValue(productId, out item)) {
			RewardRedemptpionHandler(item);
		}
		else {
			Debug.LogError("Unable to call reward redemption for item, no reward mapping found for: " + productId);
		}
	}


	public override void Awake() {
	
		base.Awake();
	}

	private void _RestoreComplete(bool lSuccess) {
		if(lSuccess) {
			MessagePopup.ShowMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.restoredlc_button), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RestoreSuccess), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_ok), delegate () {});
		}
		else {
			MessagePopup.ShowMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.restoredlc_button), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.RestoreFailed), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_ok), delegate () {});
		}
	}

	public void Prepare(StoreFront[] lStoreFronts) {
		InAppPurchaseManager.Instance.OnPurchaseSuccess -= PurchaseSuccessCallback;
		InAppPurchaseManager.Instance.OnPurchaseSuccess += PurchaseSuccessCallback;

		Unibiller.onTransactionsRestored -= _RestoreComplete;
		Unibiller.onTransactionsRestored += _RestoreComplete;

		m_RewardMappings = new Dictionary<string, StoreItem>();

		for(int i = 0; i < lStoreFronts.Length; i++) {
			for(int j = 0; j < lStoreFronts[i].Items.Length; j++) {

				// only one IAP cost is expected per StoreItem, so the first IAP cost found is used.
				InAppPurchaseCost iapCost = null;
				for(int c = 0; c < lStoreFronts[i].Items[j].Costs.Length; c++) {
					if(lStoreFronts[i].Items[j].Costs[c] is InAppPurchaseCost) {
						iapCost = lStoreFronts[i].Items[j].Costs[c] as InAppPurchaseCost;
						break;
					}
				}

				if(iapCost != null) {
					string key = null;
#if UNITY_IOS
					key = iapCost.iOS;
#elif UNITY_ANDROID
					key = iapCost.GooglePlay;
#endif

					if(key != null) {
						m_RewardMappings[key] = lStoreFronts[i].Items[j];
					}
					else {
						Debug.LogWarning("[StoreRewardManager] Warning: Item '" + lStoreFronts[i].Items[j].Name + "' (#" + lStoreFronts[i].Items[j].ItemId + ") is IAP but has no productId on the current platform.");
					}

				}
			}
		}
	}
}
