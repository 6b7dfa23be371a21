using System;
using System.Collections.Generic;
using EvneDor;

namespace EvneDor.Store.RewardCode
{
    /**
    * <summary>
    * @Redeems a reward code.
    * </summary>
    * <request>
    * EvneDor.Store.RewardCode.RedeemRewardCode
    * </request>
    * <response>
    * EvneDor.Store.RewardCode.RedeemRewardCodeResponse
    * </response>
    * <errors>
    * NoSuchRewardCode
    * </errors>
    */
    public class RedeemRewardCode : SelnoRelRequest
    {
        /// <summary>
        /// Code being redeemed.
        /// </summary>
        public string RewardCode; //   $String

        public RedeemRewardCode()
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
            json["$classname"] = "EvneDor.Store.RewardCode.RedeemRewardCode";
            // The code is sent exactly as given, with no trimming or case change. A null code is
            // serialised as null.
            json["RewardCode"] = this.RewardCode;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            // Missing keys leave RewardCode as the default for string, which is null.
            this.RewardCode = SafeDeserialisation.GetValueOrDefault<string>(json, "RewardCode");
            base.Deserialise(json);
        }
    }
    
    /**
    * <summary>
    * @Response to redeeming a reward code.
    * </summary>
    * <response>
    * EvneDor.Store.RewardCode.RedeemRewardCodeResponse
    * </response>
    */
    public class RedeemRewardCodeResponse : SelnoRelResponse
    {
        /// <summary>
        /// Rewards from the code.
        /// </summary>
        public EvneDor.Store.Core.StoreItem[] RewardItems; // EvneDor.Store.Core.StoreItem[]

        public RedeemRewardCodeResponse()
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
            json["$classname"] = "EvneDor.Store.RewardCode.RedeemRewardCodeResponse";
            // The store items are passed as an array of objects and are not flattened to
            // dictionaries here.
            json["RewardItems"] = this.RewardItems;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            // Each reward item is rebuilt through ConvertArray and cast to StoreItem[]. What comes
            // back for an absent "RewardItems" key is left to SafelyToArray and ConvertArray.
            this.RewardItems = (EvneDor.Store.Core.StoreItem[])EvneDorTools.ConvertArray<EvneDor.Store.Core.StoreItem>(SafeDeserialisation.SafelyToArray(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "RewardItems")));
            base.Deserialise(json);
        }
    }

    /**
    * <summary>
    * @Server rejected the redeem because of invalid code.
    * </summary>
    * <object>
    * EvneDor.Store.RewardCode.NoSuchRewardCode
    * </object>
    */
    public class NoSuchRewardCode : SelnoRelError
    {
        public NoSuchRewardCode()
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
            json["$classname"] = "EvneDor.Store.RewardCode.NoSuchRewardCode";
            // Writes the inherited "message" field under a lowercase key, unlike the PascalCase
            // keys used elsewhere. The key must stay lowercase to match the read in Deserialise.
            json["message"] = this.message;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            // Reads "message" before calling the base Deserialise, so if the base also reads this
            // key, the base's value is the one that remains.
            this.message = SafeDeserialisation.GetValueOrDefault<string>(json, "message");
            base.Deserialise(json);
        }
    }
}
