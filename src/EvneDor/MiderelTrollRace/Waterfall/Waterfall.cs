/*
 * Defines a request with no fields of its own, and its response, which holds an enable flag and
 * two int arrays. Both follow the same pattern: the base writes first, and on read the type's own
 * fields are filled before the base runs.
 */
using System.Collections.Generic;
using EvneDor;



namespace EvneDor.MiderelTrollRace.Waterfall
{
	public class GetWaterfall
		: SelnoRelRequest
	{
	public GetWaterfall()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		// Only the $classname is added; Deserialise has nothing of its own to read and just calls
		// the base.
		json["$classname"] = "EvneDor.MiderelTrollRace.Waterfall.GetWaterfall";
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		base.Deserialise(json);
	}

	}

	public class GetWaterfallResponse
		: SelnoRelResponse
	{
	public bool EnableWaterfall;
	public int[] ItemTypeId;
	public int[] ItemAmount;
	public GetWaterfallResponse()
	{
	}

	protected override void SerialiseMembers(Dictionary<string, object> json)
	{
		base.SerialiseMembers(json);
		json["$classname"] = "EvneDor.MiderelTrollRace.Waterfall.GetWaterfallResponse";
		json["EnableWaterfall"] = EnableWaterfall;
		json["ItemTypeId"] = ItemTypeId;
		json["ItemAmount"] = ItemAmount;
	}

	public override void Deserialise(Dictionary<string, object> json)
	{
		EnableWaterfall = SafeDeserialisation.GetValueOrDefault<bool>(json, "EnableWaterfall");
		// Each array is read separately from its own list, so nothing here ties the lengths of
		// ItemTypeId and ItemAmount together.
		ItemTypeId = EvneDorTools.ConvertArray<int>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "ItemTypeId")));
		ItemAmount = EvneDorTools.ConvertArray<int>(SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "ItemAmount")));
		base.Deserialise(json);
	}

	}



}
