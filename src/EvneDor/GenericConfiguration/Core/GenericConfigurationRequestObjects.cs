/*
 * Request for the generic configuration and the response that carries it as a loose string-keyed
 * dictionary.
 */
using System.Collections.Generic;

namespace EvneDor.GenericConfiguration.Core
{
	/// <summary>
	/// Carries nothing beyond the base request fields; only its class name tells it apart.
	/// </summary>
	public class GetGenericConfiguration : EvneDor.SelnoRelRequest 
	{
		public GetGenericConfiguration() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.GenericConfiguration.Core.GetGenericConfiguration");
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			base.Deserialise (json);
		}

	}

	public class GetGenericConfigurationResponse : EvneDor.SelnoRelResponse
	{
		public Dictionary<string, object> Elements;

		public GetGenericConfigurationResponse() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.GenericConfiguration.Core.GetGenericConfigurationResponse");
			json ["Elements"] = Elements;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			// Taken as the raw nested dictionary with no EvneDorTools conversion, so its values
			// are not turned into typed objects here.
			this.Elements = json.GetValueOrDefault<Dictionary<string, object>>("Elements");
			base.Deserialise (json);
		}


	}

}
