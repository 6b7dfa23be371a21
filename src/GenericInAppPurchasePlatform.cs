/*
 * Supplies the store platform base, whose virtual members report that nothing is for sale.
 * Subclasses raise the manager's events through the protected Fire methods. Update runs
 * PrePreparationUpdate each frame until FirePreparationCompleteEvent sets the completion flag, and
 * PostPreparationUpdate after that. Nothing clears the flag.
 */
using System;
using UnityEngine;
using EvneDor.Store.Core;

/// <summary>
/// Base of the store platforms and the fallback InAppPurchaseManager adds when no platform
/// exists: it sells nothing, so every purchase fails.
/// </summary>
public class GenericInAppPurchasePlatform : MonoBehaviour
{
	public event InAppPurchaseManager.PreparationCompleteDelegate OnPreparationComplete;
	public event InAppPurchaseManager.PurchaseSuccessDelegate OnPurchaseSuccess;
	public event InAppPurchaseManager.PurchaseFailureDelegate OnPurchaseFailure;

	protected bool preparationIsComplete = false;

	public virtual bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		return false;
	}

	public virtual bool CanMakePurchases()
	{
		return false;
	}

	public virtual void Prepare(StoreFront[] StoreFronts)
	{
	}

	public virtual void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
	{
	}

	public virtual string GetCostOfItem(InAppPurchaseCost InAppPurchase)
	{
		return string.Empty;
	}

	/// <summary>
	/// Calls the string form at once, so a subclass that overrides only that form serves callers of
	/// both.
	/// </summary>
	public virtual void GetCostOfItem(InAppPurchaseCost InAppPurchase, Action<string> onCostStringReady)
	{
		if (onCostStringReady != null)
			onCostStringReady(GetCostOfItem(InAppPurchase));
	}

	public virtual int GetProductCount(InAppPurchaseCost lCost)
	{
		return 0;
	}

	public virtual void PerformPurchase(InAppPurchaseCost InAppPurchase)
	{
		// The failure event fires during the call itself, before PerformPurchase returns.
		FirePurchaseFailureEvent();
	}

	protected virtual void PrePreparationUpdate()
	{
	}

	protected virtual void PostPreparationUpdate()
	{
	}

	void Update()
	{
		if (preparationIsComplete)
			PostPreparationUpdate();
		else
			PrePreparationUpdate();
	}

	protected void FirePreparationCompleteEvent()
	{
		// The flag is set before handlers run, so a handler that triggers Update logic already
		// sees preparation as complete.
		preparationIsComplete = true;
		if (OnPreparationComplete != null)
			OnPreparationComplete();
	}

	protected void FirePurchaseSuccessEvent(string productId, string countryCode, double price, string receipt, string signature)
	{
		if (OnPurchaseSuccess != null)
			OnPurchaseSuccess(productId, countryCode, price, receipt, signature);
	}

	protected void FirePurchaseFailureEvent()
	{
		if (OnPurchaseFailure != null)
			OnPurchaseFailure();
	}
}
