/*
 * Requests the store fronts with one Boolean filter flag. The flag is false until a caller sets it
 * and is serialised after the base members.
 */
using System;
using System.Collections.Generic;
using EvneDor.Store.Core;

namespace EvneDor.Store.Core
{
	public class GetStoreFronts : SelnoRelRequest
	{		
		
		public Boolean ExcludeDoNotMigrate;

	public GetStoreFronts()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Core.GetStoreFronts";
		json["ExcludeDoNotMigrate"] = ExcludeDoNotMigrate;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    ExcludeDoNotMigrate = json.GetValueOrDefault<Boolean>("ExcludeDoNotMigrate");
		base.Deserialise(json);
	}	
}}
