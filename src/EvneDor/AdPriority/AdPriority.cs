// The ad priority plan: the request for it, and the reply with sectors, their providers and settings, provider tiers and flags.
using System;
using System.Collections.Generic;

namespace EvneDor.AdPriority
{
	/// <summary>
	/// Only groups the nested message types, each of which writes its full nested name under
	/// $classname.
	/// </summary>
	public static class AdPriority
	{
		/// <summary>
		/// The constructor sets only Platform, so DataVersion stays 0 until the caller assigns it.
		/// </summary>
		public class GetAdPriority : SelnoRelRequest
		{
			public String Platform;
			// The version the client holds, -1 for none; a reply with the same version means the cached plan is current.
			public Int32 DataVersion;

			public GetAdPriority(String Platform)
			{
				this.Platform = Platform;
			}

			protected override void SerialiseMembers(Dictionary<String, Object> json)
			{
				base.SerialiseMembers(json);
				// Assigned after base.SerialiseMembers, so this name is the one left under the
				// key.
				json["$classname"] = "EvneDor.AdPriority.AdPriority.GetAdPriority";
				json["Platform"] = Platform;
				json["DataVersion"] = DataVersion;
			}

			public override void Deserialise(Dictionary<String, Object> json)
			{
				Platform = json.GetValueOrDefault<String>("Platform");
				// Numbers come back as Int64 and are narrowed to Int32; the other Int32 fields
				// here are read the same way.
				DataVersion = (Int32)json.GetValueOrDefault<Int64>("DataVersion");
				// Own members are read before the base ones, the reverse of the serialise order.
				base.Deserialise(json);
			}
		}

		public class GetAdPriorityResponse : SelnoRelResponse
		{
			public Int32 DataVersion;
			public AdSector[] Sectors;
			public String[] AllProviders;
			public ProviderTier[] ProviderTiers;
			// Comma-separated flags.
			public String AdFlags;

			/// <summary>
			/// Scans linearly and returns the first match, so with tiers {A,2} then {A,5} provider
			/// A gets 2; null entries are skipped, and a null array or unknown provider gives 0.
			/// </summary>
			public Int32 GetProviderTier(String provider)
			{
				for (int i = 0; ProviderTiers != null && i < ProviderTiers.Length; i++)
				{
					if (ProviderTiers[i] != null && ProviderTiers[i].Provider == provider)
						return ProviderTiers[i].Tier;
				}
				return 0;
			}

			protected override void SerialiseMembers(Dictionary<String, Object> json)
			{
				base.SerialiseMembers(json);
				json["$classname"] = "EvneDor.AdPriority.AdPriority.GetAdPriorityResponse";
				json["DataVersion"] = DataVersion;
				json["Sectors"] = Sectors;
				json["AllProviders"] = AllProviders;
				json["ProviderTiers"] = ProviderTiers;
				json["AdFlags"] = AdFlags;
			}

			public override void Deserialise(Dictionary<String, Object> json)
			{
				DataVersion = (Int32)json.GetValueOrDefault<Int64>("DataVersion");
				// Each array is built from the JSON list stored under the same key its serialiser
				// writes.
				Sectors = EvneDorTools.ConvertArray<AdSector>(json.GetValueOrDefault<List<Object>>("Sectors").SafelyToArray());
				AllProviders = EvneDorTools.ConvertArray<String>(json.GetValueOrDefault<List<Object>>("AllProviders").SafelyToArray());
				ProviderTiers = EvneDorTools.ConvertArray<ProviderTier>(json.GetValueOrDefault<List<Object>>("ProviderTiers").SafelyToArray());
				AdFlags = json.GetValueOrDefault<String>("AdFlags");
				base.Deserialise(json);
			}
		}

		public class AdSector : SelnoRelObject
		{
			public String Name;
			/// <summary>
			/// Serialised under its own field name, underscore included.
			/// </summary>
			public String[] _providers;
			public AdSectorMetaData metaData;

			protected override void SerialiseMembers(Dictionary<String, Object> json)
			{
				base.SerialiseMembers(json);
				json["$classname"] = "EvneDor.AdPriority.AdPriority.AdSector";
				json["Name"] = Name;
				json["_providers"] = _providers;
				// Stored as an object and read back through ConvertObject rather than
				// ConvertArray.
				json["metaData"] = metaData;
			}

			public override void Deserialise(Dictionary<String, Object> json)
			{
				Name = json.GetValueOrDefault<String>("Name");
				_providers = EvneDorTools.ConvertArray<String>(json.GetValueOrDefault<List<Object>>("_providers").SafelyToArray());
				// The cast throws InvalidCastException if ConvertObject returns an object of
				// another type.
				metaData = (AdSectorMetaData)EvneDorTools.ConvertObject(json.GetValueOrDefault<Dictionary<String, Object>>("metaData"));
				base.Deserialise(json);
			}
		}

		// Per-sector settings: cooldown in seconds, daily cap (<= 0 unlimited), grace period in hours, comma-separated blacklists.
		public class AdSectorMetaData : SelnoRelObject
		{
			public Int32 impressionsCooldown;
			public Int32 impressionsCap;
			public Int32 gracePeriod;
			public String versionBlacklist;
			public String deviceBlacklist;
			public String minVersion;
			public String sectorType;
			public String additionalMisc;

			protected override void SerialiseMembers(Dictionary<String, Object> json)
			{
				base.SerialiseMembers(json);
				json["$classname"] = "EvneDor.AdPriority.AdPriority.AdSectorMetaData";
				json["impressionsCooldown"] = impressionsCooldown;
				json["impressionsCap"] = impressionsCap;
				json["gracePeriod"] = gracePeriod;
				json["versionBlacklist"] = versionBlacklist;
				json["deviceBlacklist"] = deviceBlacklist;
				json["minVersion"] = minVersion;
				json["sectorType"] = sectorType;
				json["additionalMisc"] = additionalMisc;
			}

			public override void Deserialise(Dictionary<String, Object> json)
			{
				// Cooldown, cap and grace period are narrowed from Int64 like the other integer
				// fields.
				impressionsCooldown = (Int32)json.GetValueOrDefault<Int64>("impressionsCooldown");
				impressionsCap = (Int32)json.GetValueOrDefault<Int64>("impressionsCap");
				gracePeriod = (Int32)json.GetValueOrDefault<Int64>("gracePeriod");
				versionBlacklist = json.GetValueOrDefault<String>("versionBlacklist");
				deviceBlacklist = json.GetValueOrDefault<String>("deviceBlacklist");
				minVersion = json.GetValueOrDefault<String>("minVersion");
				sectorType = json.GetValueOrDefault<String>("sectorType");
				additionalMisc = json.GetValueOrDefault<String>("additionalMisc");
				base.Deserialise(json);
			}
		}

		/// <summary>
		/// A provider name with its tier, as looked up by GetProviderTier.
		/// </summary>
		public class ProviderTier : SelnoRelObject
		{
			public String Provider;
			public Int32 Tier;

			protected override void SerialiseMembers(Dictionary<String, Object> json)
			{
				base.SerialiseMembers(json);
				json["$classname"] = "EvneDor.AdPriority.AdPriority.ProviderTier";
				json["Provider"] = Provider;
				json["Tier"] = Tier;
			}

			public override void Deserialise(Dictionary<String, Object> json)
			{
				Provider = json.GetValueOrDefault<String>("Provider");
				// In the default unchecked context, a value beyond Int32 keeps only its low 32
				// bits.
				Tier = (Int32)json.GetValueOrDefault<Int64>("Tier");
				base.Deserialise(json);
			}
		}
	}
}
