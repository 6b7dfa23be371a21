/*
 * A store cost counted in coins. The Coins key and this class's tag are written after the base
 * fields, so this tag replaces the base's.
 */
using EvneDor.Store.Core;
using System.Collections.Generic;

namespace EvneDor.MiderelTrollRace.StoreItems
{
    public class CoinPackage : StoreCostPackage {
        public int Coins;

        protected override void SerialiseMembers(Dictionary<string, object> json)
        {
            base.SerialiseMembers(json);

            json["$classname"] = "EvneDor.MiderelTrollRace.StoreItems.CoinPackage";
            json["Coins"] = this.Coins;

        }

        public override void Deserialise(Dictionary<string, object> json){

            // The value is read as a long and narrowed to int, so a number outside the int range
            // does not keep its value.
            Coins = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Coins");

            base.Deserialise(json);
        }

    }
}
