/*
 * Request for a user's Facebook friends, carrying one UserId that is set through the only
 * constructor and written and read under the "UserId" key.
 */
using System.Collections.Generic;

namespace EvneDor.Facebook.Friends
{
	public class GetFacebookFriends : EvneDor.SelnoRelRequest 
	{
		public string UserId;

		public GetFacebookFriends(string userId) {
			UserId = userId;
		}

		protected override void SerialiseMembers(Dictionary<string, object> json)
		{
			base.SerialiseMembers(json);
			json["$classname"] = ("EvneDor.Facebook.Friends.GetFacebookFriends");
			json ["UserId"] = UserId;
		}

		public override void Deserialise(Dictionary<string, object> json)
		{
			this.UserId = json.GetValueOrDefault<string>("UserId");
			base.Deserialise (json);
		}

	}

}
