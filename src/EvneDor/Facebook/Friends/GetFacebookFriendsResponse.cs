/*
 * Holds a reply listing social friends. Serialising writes the base fields first, then the class
 * tag and the friends array, so this tag replaces any the base wrote. Deserialising fills Friends
 * before the base reads its own keys.
 */
using System.Collections.Generic;

using EvneDor.UserAccount.Common;


namespace EvneDor.Facebook.Friends
{
    public class GetFacebookFriendsResponse : SelnoRelResponse {
        public BasicSocialUserInformation[] Friends;

        public GetFacebookFriendsResponse() {}

        protected override void SerialiseMembers(Dictionary<string, object> json){
            base.SerialiseMembers(json);

            json["$classname"] = "EvneDor.Facebook.Friends.GetFacebookFriendsResponse";
            json["Friends"] = Friends;
        }

        public override void Deserialise(Dictionary<string, object> json){

            {
                var List = SafeDeserialisation.SafelyToArray<object>(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "Friends"));
                Friends = EvneDorTools.ConvertArray<BasicSocialUserInformation>(List);
            }

            base.Deserialise(json);
        }

    }
}
