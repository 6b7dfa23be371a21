/*
 * A store cost tied to an achievement name. Serialising adds the Achievement string and this
 * class's tag after the base fields, so this tag wins. Deserialising reads Achievement before the
 * base reads its own keys.
 */
using EvneDor.Store.Core;
using System.Collections.Generic;

namespace EvneDor.MiderelTrollRace.StoreItems
{
    public class AchievementCostPackage : StoreCostPackage {
        public string Achievement;

        protected override void SerialiseMembers(Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);

            json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.AchievementCostPackage";
            json["Achievement"] = this.Achievement;

        }

        public override void Deserialise(Dictionary<string, object> json){

            Achievement = SafeDeserialisation.GetValueOrDefault<string>(json, "Achievement");

            base.Deserialise(json);
        }

    }
}
