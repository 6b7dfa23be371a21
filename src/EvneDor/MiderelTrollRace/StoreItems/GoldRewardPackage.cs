/*
 * A store reward that grants gold, built on the basic item's display keys. It adds GoldAmount and
 * its class tag to the serialised fields and reads them back before the base does. It also
 * supplies a name key and a sprite name for display.
 */
using EvneDor.MiderelTrollRace.StoreItems;
using System.Collections.Generic;

namespace EvneDor.MiderelTrollRace.StoreItems
{
    public class GoldRewardPackage : BasicStoreItem {
        public int GoldAmount;

        protected override void SerialiseMembers(Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);

            json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.GoldRewardPackage";
            json["GoldAmount"] = GoldAmount;
            json["SpriteID"] = SpriteID;
            json["NameKey"] = NameKey;
            json["DescriptionKey"] = DescriptionKey;

        }

        public override void Deserialise(Dictionary<string, object> json){

            // Read as a long and narrowed to int, so an amount outside the int range does not keep
            // its value.
            GoldAmount = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "GoldAmount");
            SpriteID = SafeDeserialisation.GetValueOrDefault<string>(json, "SpriteID");
            NameKey = SafeDeserialisation.GetValueOrDefault<string>(json, "NameKey");
            DescriptionKey = SafeDeserialisation.GetValueOrDefault<string>(json, "DescriptionKey");

            base.Deserialise(json);
        }

        public string GetNameLocalizationKey()
        {
            // Returns the same key for every gold package; NameKey is not used here.
            return "buy_gold_amount";
        }

        public string GetSpriteName()
        {
            return "Icon_" + SpriteID;
        }
    }
}
