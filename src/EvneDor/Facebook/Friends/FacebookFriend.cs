/*
 * Serialisable friend record in the SelnoRelObject dictionary format, holding a user id, a full
 * name, whether the friend has this app, and an array of IdentifierMapping entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvneDor.Facebook.Friends
{
    public class FacebookFriend : SelnoRelObject
    {
        public string UserId;
        public string FullName;
        public bool HasThisApp;
        public IdentifierMapping[] Identifiers;

        /// <summary>
        /// Base members are written first, so the $classname set here replaces any value the base
        /// wrote under that key.
        /// </summary>
        protected override void SerialiseMembers(Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);
            
            json["$classname"] = "EvneDor.Facebook.Friends.FacebookFriend";
            json["UserId"] = this.UserId;
            json["FullName"] = this.FullName;
            json["HasThisApp"] = this.HasThisApp;
            json["Identifiers"] = this.Identifiers;
            
        }

        /// <summary>
        /// Own fields are read before the base class reads its members; Identifiers is read as a
        /// list, turned into an array (null when missing) and passed to EvneDorTools.ConvertArray.
        /// </summary>
        public override void Deserialise(Dictionary<string, object> json)
        {
            this.UserId =  SafeDeserialisation.GetValueOrDefault<string>(json, "UserId" );
            this.FullName =  SafeDeserialisation.GetValueOrDefault<string>(json, "FullName" );
            this.HasThisApp =  SafeDeserialisation.GetValueOrDefault<bool>(json, "HasThisApp" );
            this.Identifiers = EvneDorTools.ConvertArray<IdentifierMapping>( SafeDeserialisation.SafelyToArray<object>( SafeDeserialisation.GetValueOrDefault<List<object>>(json,"Identifiers") ) );
            
            base.Deserialise(json);
        }
    }
}
