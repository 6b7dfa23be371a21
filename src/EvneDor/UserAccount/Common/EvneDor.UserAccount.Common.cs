using System;
using System.Collections.Generic;
using EvneDor;

namespace EvneDor.UserAccount.Common
{
    /**
    * <summary>
    * @Basic user social network information.
    * </summary>
    * <object>
    * EvneDor.UserAccount.Common.BasicSocialUserInformation
    * </object>
    */
    public class BasicSocialUserInformation : SelnoRelObject
    {
        /// <summary>
        /// Identifier and NetworkUserId are separate strings. Nothing here links them to each other
        /// or checks their format.
        /// </summary>
        public string Identifier;

        /// <summary>
        /// Display name
        /// </summary>
        public string DisplayName;

        /// <summary>
        /// Image URL for the user account
        /// </summary>
        public string ImageUrl;

        /// <summary>
        /// Unique identifier for the network user
        /// </summary>
        public string NetworkUserId;

        /// <summary>
        /// Network is a free-form string with no enum or check, so any value the server sends is
        /// kept as it arrives.
        /// </summary>
        public string Network;

        public BasicSocialUserInformation()
            : base()
        {
        }
        
        /// <summary>
        /// Serialisation function used to serialise the member variables in the 
        /// base object and this one.
        /// </summary>
        protected override void SerialiseMembers(Dictionary<string,object> json)
        {
            base.SerialiseMembers(json);
            json["$classname"] = "EvneDor.UserAccount.Common.BasicSocialUserInformation";
            json["Identifier"] = this.Identifier;
            json["DisplayName"] = this.DisplayName;
            json["ImageUrl"] = this.ImageUrl;
            json["NetworkUserId"] = this.NetworkUserId;
            json["Network"] = this.Network;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            // A missing key gives null, so every string on this object may be null after
            // deserialising, including DisplayName and ImageUrl.
            this.Identifier = SafeDeserialisation.GetValueOrDefault<string>(json, "Identifier");
            this.DisplayName = SafeDeserialisation.GetValueOrDefault<string>(json, "DisplayName");
            this.ImageUrl = SafeDeserialisation.GetValueOrDefault<string>(json, "ImageUrl");
            this.NetworkUserId = SafeDeserialisation.GetValueOrDefault<string>(json, "NetworkUserId");
            this.Network = SafeDeserialisation.GetValueOrDefault<string>(json, "Network");
            base.Deserialise(json);
        }
    }
}
