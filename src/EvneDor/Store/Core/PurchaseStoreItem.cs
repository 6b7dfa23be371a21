/*
 * Asks to buy an item by naming, as strings, both its store front and the item. Both fields are
 * null until the caller assigns them.
 */
using System;
using System.Collections.Generic;
using EvneDor.Store.Core;

namespace EvneDor.Store.Core
{
	public class PurchaseStoreItem : SelnoRelRequest
	{		
		
		public String StoreFrontName;

	
		public String ItemName;

	public PurchaseStoreItem()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.PurchaseStoreItem";
		json["StoreFrontName"] = StoreFrontName;
		json["ItemName"] = ItemName;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    StoreFrontName = json.GetValueOrDefault<String>("StoreFrontName");
        ItemName = json.GetValueOrDefault<String>("ItemName");
		base.Deserialise(json);
	}	
}}
