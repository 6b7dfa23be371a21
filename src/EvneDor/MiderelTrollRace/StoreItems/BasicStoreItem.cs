/*
 * A store reward that carries the keys needed to show it: a sprite ID plus name and description
 * text keys. It writes these and its class tag over the base reward fields, and reads them back
 * before the base deserialises.
 */
using EvneDor.Store.Core;
using System.Collections.Generic;

namespace EvneDor.MiderelTrollRace.StoreItems
{
    public class BasicStoreItem : StoreRewardPackage {
        /// <summary>
        /// Raw sprite identifier; the item classes below prefix it with Icon_ to form the sprite
        /// name.
        /// </summary>
        public string SpriteID;
        /* NameKey and DescriptionKey refer to in country shipped language texts */
        public string NameKey;
        public string DescriptionKey;

        protected override void SerialiseMembers(Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);

            json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.BasicStoreItem";
            json["SpriteID"] = this.SpriteID;
            json["NameKey"] = this.NameKey;
            json["DescriptionKey"] = this.DescriptionKey;

        }

        public override void Deserialise(Dictionary<string, object> json){

            SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
            NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
            DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");

            base.Deserialise(json);
        }

    }
}
