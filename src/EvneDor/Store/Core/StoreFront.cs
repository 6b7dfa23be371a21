/*
 * A named store front with a numeric id, its items and a meta tag. Together with its StoreItem
 * array it forms the nested tree that GetStoreFrontsResponse carries.
 */
using System;
using System.Collections.Generic;
using EvneDor.Store.Core;

namespace EvneDor.Store.Core
{
	public class StoreFront : SelnoRelObject
	{		
		
		public Int32 StoreFrontId;

	
		public String Name;

	
		public StoreItem[] Items;

	
		public String MetaTag;

	public StoreFront()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.StoreFront";
		json["StoreFrontId"] = StoreFrontId;
		json["Name"] = Name;
		json["Items"] = Items;
		json["MetaTag"] = MetaTag;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    StoreFrontId = (Int32) json.GetValueOrDefault<Int64>("StoreFrontId");
        Name = json.GetValueOrDefault<String>("Name");
        // Items come from a list of dictionaries under "Items", which is converted element by
        // element into StoreItem objects.
        Items = EvneDorTools.ConvertArray<EvneDor.Store.Core.StoreItem>(json.GetValueOrDefault<List<Object>>("Items").SafelyToArray());
        MetaTag = json.GetValueOrDefault<String>("MetaTag");
		base.Deserialise(json);
	}	
}}
