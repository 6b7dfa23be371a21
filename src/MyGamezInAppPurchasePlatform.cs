/*
 * Purchase platform subclass that adds nothing to GenericInAppPurchasePlatform.
 */
using UnityEngine;

using EvneDor.Store.Core;


public class MyGamezInAppPurchasePlatform: GenericInAppPurchasePlatform {
} // class
