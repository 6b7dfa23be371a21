using UnityEngine;

using EvneDor.Store.Core;
using LibOAPI;


/// <summary>
/// Adds nothing to the base platform.
/// </summary>
public class MyGamezInAppPurchasePlatform: GenericInAppPurchasePlatform {
} // class
