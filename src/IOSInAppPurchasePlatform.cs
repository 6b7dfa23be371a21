/*
 * Purchase platform that matches products on the cost's iOS id and keeps a static UseVerification
 * switch, which defaults to true.
 */
using UnityEngine;
using EvneDor.Store.Core;

public class IOSInAppPurchasePlatform : GenericInAppPurchasePlatform {
    
    public static bool UseVerification = true;

    public override bool MatchesProductId( string productId, InAppPurchaseCost inAppPurchaseCost )
	{
		return productId == inAppPurchaseCost.iOS;
	}
} // class
