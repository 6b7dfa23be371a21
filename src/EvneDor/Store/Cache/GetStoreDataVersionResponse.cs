/*
 * Reports two store version numbers, a revision number and a critical version, as Int32 fields.
 */
using System;
using System.Collections.Generic;

namespace EvneDor.Store.Cache
{
	public class GetStoreDataVersionResponse : SelnoRelResponse
	{		
		
		public Int32 RevisionNumber;

	
		public Int32 CriticalVersion;

	public GetStoreDataVersionResponse()
	{
	}
	
	protected override void SerialiseMembers(Dictionary<String, Object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.Store.Cache.GetStoreDataVersionResponse";
		json["RevisionNumber"] = RevisionNumber;
		json["CriticalVersion"] = CriticalVersion;
	}
	
	public override void  Deserialise(Dictionary<String, Object> json)
	{
	    // Both values are read as Int64 and narrowed. In the default unchecked context, a value
	    // outside the Int32 range wraps around and does not throw.
	    RevisionNumber = (Int32) json.GetValueOrDefault<Int64>("RevisionNumber");
        CriticalVersion = (Int32) json.GetValueOrDefault<Int64>("CriticalVersion");
		base.Deserialise(json);
	}	
}}
