/*
 * Serialisable pair of an identifier string and a tag, stored in FacebookFriend.Identifiers and
 * written in the same dictionary format.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EvneDor.Facebook.Friends
{
    public class IdentifierMapping : SelnoRelObject
    {
        public string Identifier;
        public string Tag;

        /// <summary>
        /// Writes base members first, then the class name and the two fields; Deserialise reads the
        /// fields back before calling the base.
        /// </summary>
        protected override void SerialiseMembers(Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);
            
            json["$classname"] = "EvneDor.Facebook.Friends.IdentifierMapping";
            json["Identifier"] = this.Identifier;
            json["Tag"] = this.Tag;
            
        }

        public override void Deserialise(Dictionary<string, object> json)
        {
            this.Identifier =  SafeDeserialisation.GetValueOrDefault<string>(json, "Identifier" );
            this.Tag =  SafeDeserialisation.GetValueOrDefault<string>(json, "Tag" );
            
            base.Deserialise(json);
        }
    }
}
