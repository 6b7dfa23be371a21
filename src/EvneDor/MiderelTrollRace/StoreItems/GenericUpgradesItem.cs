/*
 * An upgrade store item with a numeric Value, built on the basic item's display keys. It writes
 * and reads Value together with those keys. It also turns the keys into prefixed localisation and
 * sprite names for display.
 */
using System.Collections.Generic;
using EvneDor.MiderelTrollRace.StoreItems;

namespace EvneDor.MiderelTrollRace.StoreItems
{
    public class GenericUpgradesItem : BasicStoreItem {
        public double Value;

        protected override void SerialiseMembers(Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);

            json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.GenericUpgradesItem";
            json["Value"] = Value;
            json["SpriteID"] = SpriteID;
            json["NameKey"] = NameKey;
            json["DescriptionKey"] = DescriptionKey;

        }

        public override void Deserialise(Dictionary<string, object> json){

            Value = SafeDeserialisation.GetValueOrDefault<double>(json, "Value");
            SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
            NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
            DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");

            base.Deserialise(json);
        }

        public string GetDescriptionLocalizationKey()
        {
            // Prefixes the lowercased key, so DescriptionKey "Speed" gives "upgrade_desc_speed"; a
            // null key makes ToLower throw.
            return "upgrade_desc_" + DescriptionKey.ToLower();
        }

        public string GetNameLocalizationKey()
        {
            // Same rule as the description key: NameKey "Jump" gives "upgrade_name_jump".
            return "upgrade_name_" + NameKey.ToLower();
        }

        public string GetSpriteName()
        {
            // The ID is not lowercased: SpriteID "Boost" gives "Icon_Boost".
            return "Icon_" + SpriteID;
        }
    }
}
