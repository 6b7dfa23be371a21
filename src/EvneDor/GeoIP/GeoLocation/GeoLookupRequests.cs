/*
 * Region lookup: the request sends a language code, and the response returns country and continent
 * ISO codes, each with a localised name. Both classes write their strings after the base entries
 * and read them before the base Deserialise.
 */
using System.Collections.Generic;

namespace EvneDor.GeoIP.GeoLocation
{
	public class GetRegionInformation : EvneDor.SelnoRelRequest 
	{
		/// <summary>
		/// Sent as a plain string under "LanguageCode"; its format is not checked here.
		/// </summary>
		public string LanguageCode;

		public GetRegionInformation() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.GeoIP.GeoLocation.GetRegionInformation");
			json ["LanguageCode"] = LanguageCode;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.LanguageCode = json.GetValueOrDefault<string>("LanguageCode");
			base.Deserialise (json);
		}

	}

	public class GetRegionInformationResponse : EvneDor.SelnoRelResponse
	{
		/// <summary>
		/// Written and read as four separate keys, the country pair first and then the continent
		/// pair; nothing links a code to its name except the key names.
		/// </summary>
		public string CountryIsoCode;
		public string CountryLocalisedName;
		public string ContinentIsoCode;
		public string ContinentLocalisedName;

		public GetRegionInformationResponse() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.GeoIP.GeoLocation.GetRegionInformationResponse");
			json ["CountryIsoCode"] = CountryIsoCode;
			json ["CountryLocalisedName"] = CountryLocalisedName;
			json ["ContinentIsoCode"] = ContinentIsoCode;
			json ["ContinentLocalisedName"] = ContinentLocalisedName;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.CountryIsoCode = json.GetValueOrDefault<string>("CountryIsoCode");
			this.CountryLocalisedName = json.GetValueOrDefault<string>("CountryLocalisedName");
			this.ContinentIsoCode = json.GetValueOrDefault<string>("ContinentIsoCode");
			this.ContinentLocalisedName = json.GetValueOrDefault<string>("ContinentLocalisedName");
			base.Deserialise (json);
		}


	}

}
