// Stand-in for the Unibill billing plugin (Unibiller, Unibill namespace): answers unpaid — it starts, every purchase fails and a restore finds nothing, on a later frame.
using System;
using System.Collections.Generic;
using Unibill;

namespace Unibill
{
	public enum PurchaseType { Consumable, NonConsumable }

	public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS }

	public class ProductDefinition
	{
		internal string m_Id;
		public ProductDefinition(string platformSpecificId, PurchaseType type) { m_Id = platformSpecificId; }
	}

	public class PurchasableItem
	{
		public string Id { get; set; }
		public string isoCurrencySymbol { get; set; } = "";
		public string localizedPriceString { get; set; } = "";
		public decimal priceInLocalCurrency { get; set; }
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; set; }
		public string Receipt { get; set; }
	}
}

public static class Unibiller
{
	public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];
	public static bool Initialised { get; private set; }

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	public static void Initialise(List<ProductDefinition> products)
	{
		AllPurchasableItems = products.ConvertAll(p => new PurchasableItem { Id = p.m_Id }).ToArray();
		SdkLater.Run(() => { Initialised = true; onBillerReady?.Invoke(UnibillState.SUCCESS); });
	}

	/// <summary>
	/// Every purchase ends in onPurchaseFailed on a later frame, and GetPurchaseCount stays 0; real
	/// Unibill buys through the platform store and counts owned items.
	/// </summary>
	public static void initiatePurchase(string purchasableId, string developerPayload)
	{
		PurchasableItem item = Array.Find(AllPurchasableItems, i => i.Id == purchasableId) ?? new PurchasableItem { Id = purchasableId };
		SdkLater.Run(() => onPurchaseFailed?.Invoke(item));
	}

	public static void restoreTransactions() { SdkLater.Run(() => onTransactionsRestored?.Invoke(true)); }

	public static int GetPurchaseCount(string purchasableId) { return 0; }
}
