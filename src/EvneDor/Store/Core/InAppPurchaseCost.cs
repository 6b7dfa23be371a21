/*
 * A cost package paid through an app store. It holds one product string for each of iOS, Google
 * Play and Amazon, plus a non-consumable flag. As a StoreCostPackage subtype it can sit in a
 * StoreItem's Costs array, and its own class name overwrites the one StoreCostPackage writes.
 */
using System;
using System.Collections.Generic;
using EvneDor;

namespace EvneDor.Store.Core
{
	public class InAppPurchaseCost : StoreCostPackage
	{		
		
		public String iOS;

	
		public String GooglePlay;

	
		public String Amazon;

	
		public Boolean IsNonConsumable;

	public InAppPurchaseCost()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.InAppPurchaseCost";
		json["iOS"] = iOS;
		json["GooglePlay"] = GooglePlay;
		json["Amazon"] = Amazon;
		json["IsNonConsumable"] = IsNonConsumable;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    iOS = json.GetValueOrDefault<String>("iOS");
        GooglePlay = json.GetValueOrDefault<String>("GooglePlay");
        Amazon = json.GetValueOrDefault<String>("Amazon");
        IsNonConsumable = json.GetValueOrDefault<Boolean>("IsNonConsumable");
		base.Deserialise(json);
	}	
}}
