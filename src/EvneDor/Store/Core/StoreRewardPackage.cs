/*
 * Base for reward packages held in StoreItem.Rewards, with no fields of its own. Its dictionary
 * form is only the base members plus this class name.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Store.Core
{
	public class StoreRewardPackage : SelnoRelObject
	{			
	public StoreRewardPackage()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.StoreRewardPackage";
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    		base.Deserialise(json);
	}	
}}
