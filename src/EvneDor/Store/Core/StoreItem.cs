/*
 * One item for sale, with an id, a name, enabled and consumable flags, an array of cost packages,
 * an array of reward packages and a meta tag.
 */
using System;
using System.Collections.Generic;
using EvneDor;

namespace EvneDor.Store.Core
{
	public class StoreItem : SelnoRelObject
	{		
		
		public Int32 ItemId;

	
		public String Name;

	
		public Boolean ItemEnabled;

	
		public Boolean Consumable;

	
		/// <summary>
		/// Declared with the base type, so the array can hold subtypes such as InAppPurchaseCost.
		/// </summary>
		public StoreCostPackage[] Costs;

	
		public StoreRewardPackage[] Rewards;

	
		public String MetaTag;

	public StoreItem()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.StoreItem";
		json["ItemId"] = ItemId;
		json["Name"] = Name;
		json["ItemEnabled"] = ItemEnabled;
		json["Consumable"] = Consumable;
		json["Costs"] = Costs;
		json["Rewards"] = Rewards;
		json["MetaTag"] = MetaTag;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    // The id arrives as Int64 and is narrowed to Int32.
	    ItemId = (Int32) json.GetValueOrDefault<Int64>("ItemId");
        Name = json.GetValueOrDefault<String>("Name");
        ItemEnabled = json.GetValueOrDefault<Boolean>("ItemEnabled");
        Consumable = json.GetValueOrDefault<Boolean>("Consumable");
        // Costs and Rewards use the same list-to-array conversion, each typed to its base package
        // class.
        Costs = EvneDorTools.ConvertArray<EvneDor.Store.Core.StoreCostPackage>(json.GetValueOrDefault<List<Object>>("Costs").SafelyToArray());
        Rewards = EvneDorTools.ConvertArray<EvneDor.Store.Core.StoreRewardPackage>(json.GetValueOrDefault<List<Object>>("Rewards").SafelyToArray());
        MetaTag = json.GetValueOrDefault<String>("MetaTag");
		base.Deserialise(json);
	}	
}}
