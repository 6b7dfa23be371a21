/*
 * Base for cost packages with no fields of its own. Subclasses such as InAppPurchaseCost add
 * fields and replace the class name it writes.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Store.Core
{
	public class StoreCostPackage : SelnoRelObject
	{			
	public StoreCostPackage()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.StoreCostPackage";
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    		base.Deserialise(json);
	}	
}}
