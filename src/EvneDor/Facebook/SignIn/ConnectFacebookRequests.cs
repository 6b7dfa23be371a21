/*
 * Requests and a response for linking a user to Facebook and unlinking it, plus an error type for
 * when a Facebook login is needed. Each class writes its fields after the base entries and its own
 * "$classname", and reads them before calling the base Deserialise.
 */
using System.Collections.Generic;

namespace EvneDor.Facebook.SignIn
{
	public class ConnectFacebook : EvneDor.SelnoRelRequest 
	{
		public string UserId;
		public string AccessToken;

		/// <summary>
		/// Without a token, AccessToken is set to null, and SerialiseMembers still writes the
		/// "AccessToken" key with a null value instead of leaving it out.
		/// </summary>
		public ConnectFacebook(string userId)
		{
			UserId = userId;
			AccessToken = null;
		}

		public ConnectFacebook(string userId, string accessToken) {
			UserId = userId;
			AccessToken = accessToken;
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Facebook.SignIn.ConnectFacebook");
			json ["UserId"] = UserId;
			json ["AccessToken"] = AccessToken;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.UserId = json.GetValueOrDefault<string>("UserId");
			this.AccessToken = json.GetValueOrDefault<string>("AccessToken");
			base.Deserialise (json);
		}

	}

	/// <summary>
	/// Reply to ConnectFacebook with a new access token, a display name and an existing identifier,
	/// all plain strings.
	/// </summary>
	public class ConnectFacebookResponse : EvneDor.SelnoRelResponse
	{
		public string NewAccessToken;
		public string DisplayName;
		public string ExistingIdentifier;

		public ConnectFacebookResponse() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Facebook.SignIn.ConnectFacebookResponse");
			json ["NewAccessToken"] = NewAccessToken;
			json ["DisplayName"] = DisplayName;
			json ["ExistingIdentifier"] = ExistingIdentifier;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.NewAccessToken = json.GetValueOrDefault<string>("NewAccessToken");
			this.DisplayName = json.GetValueOrDefault<string>("DisplayName");
			this.ExistingIdentifier = json.GetValueOrDefault<string>("ExistingIdentifier");
			base.Deserialise (json);
		}


	}

	/// <summary>
	/// Error with no fields of its own; it writes and reads the inherited message under the
	/// lowercase "message" key.
	/// </summary>
	public class FacebookRequiresLogin : EvneDor.SelnoRelError
	{
		public FacebookRequiresLogin() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Facebook.SignIn.FacebookRequiresLogin");
			json ["message"] = message;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.message = json.GetValueOrDefault<string>("message");
			base.Deserialise (json);
		}


	}

	/// <summary>
	/// Unlike ConnectFacebook, it has a parameterless constructor, so UserId stays null until the
	/// caller sets it.
	/// </summary>
	public class DisconnectFacebook : EvneDor.SelnoRelRequest 
	{
		public string UserId;

		public DisconnectFacebook() {}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Facebook.SignIn.DisconnectFacebook");
			json ["UserId"] = UserId;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.UserId = json.GetValueOrDefault<string>("UserId");
			base.Deserialise (json);
		}
	}

}
