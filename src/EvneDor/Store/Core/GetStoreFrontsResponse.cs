/*
 * Returns an array of StoreFront objects. Reading rebuilds the array from a list of nested
 * dictionaries through ConvertArray, and each StoreFront then rebuilds its own items the same way.
 */
using System;
using System.Collections.Generic;
using EvneDor.Store.Core;

namespace EvneDor.Store.Core
{
	public class GetStoreFrontsResponse : SelnoRelResponse
	{		
		
		public EvneDor.Store.Core.StoreFront[] StoreFronts;

	public GetStoreFrontsResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.GetStoreFrontsResponse";
		json["StoreFronts"] = StoreFronts;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    StoreFronts = EvneDorTools.ConvertArray<EvneDor.Store.Core.StoreFront>(json.GetValueOrDefault<List<Object>>("StoreFronts").SafelyToArray());
		base.Deserialise(json);
	}	
}}
