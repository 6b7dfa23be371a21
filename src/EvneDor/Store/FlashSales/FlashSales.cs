using System;
using System.Collections.Generic;
using EvneDor;

namespace EvneDor.Store.FlashSales
{
    /**
    * <summary>
    * Get flash sales general.
    * </summary>
    * <request>
    * EvneDor.Store.FlashSales.GetFlashSales
    * </request>
    * <response>
    * EvneDor.Store.FlashSales.GetFlashSalesResponse
    * </response>
    */
    public class GetFlashSales : SelnoRelRequest
    {
        /// <summary>
        /// Additional user information sent from the client.
        /// </summary>
        public Dictionary<string,object> ClientUserInfo; //  $Dictionary<string,Object>

        /// <summary>
        /// Starts ClientUserInfo as an empty dictionary so a freshly built request serialises an
        /// empty object rather than null.
        /// </summary>
        public GetFlashSales()
            : base()
        {
            this.ClientUserInfo = new Dictionary<string,object>();
        }

        /// <summary>
        /// Serialisation function used to serialise the member variables in the 
        /// base object and this one.
        /// </summary>
        protected override void SerialiseMembers(Dictionary<string,object> json)
        {
            // The base members go in first, so the "$classname" written on the next line replaces
            // any class name the base wrote.
            base.SerialiseMembers(json);
            // This string must match the full type name exactly, because it is the tag written
            // into the message that names this type.
            json["$classname"] = "EvneDor.Store.FlashSales.GetFlashSales";
            json["ClientUserInfo"] = this.ClientUserInfo;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            // GetValueOrDefault presumably gives null when the key is missing, so after
            // deserialising, ClientUserInfo may be null even though the constructor never leaves
            // it null.
            this.ClientUserInfo = SafeDeserialisation.GetValueOrDefault<Dictionary<string,object>>(json, "ClientUserInfo");
            // Fields of this class are read first and the base fields after, which is the reverse
            // of the order SerialiseMembers uses.
            base.Deserialise(json);
        }
    }

    /**
    * <summary>
    * Purchase flash sale.
    * </summary>
    * <request>
    * EvneDor.Store.FlashSales.PurchaseFlashSale
    * </request>
    * <response>
    * EvneDor.Store.FlashSales.GetFlashSalesResponse
    * </response>
    */
    public class PurchaseFlashSale : SelnoRelRequest
    {
        public int FlashSaleGroupId;

        public int FlashSaleId;

        /// <summary>
        /// The group id and the sale id are both sent, so a sale is named by the pair and not by
        /// its FlashSaleId alone.
        /// </summary>
        public PurchaseFlashSale(int FlashSaleGroupId, int FlashSaleId)
            : base()
        {
            this.FlashSaleGroupId = FlashSaleGroupId;
            this.FlashSaleId = FlashSaleId;
        }

        /// <summary>
        /// Serialisation function used to serialise the member variables in the 
        /// base object and this one.
        /// </summary>
        protected override void SerialiseMembers(Dictionary<string,object> json)
        {
            base.SerialiseMembers(json);
            json["$classname"] = "EvneDor.Store.FlashSales.PurchaseFlashSale";
            json["FlashSaleGroupId"] = this.FlashSaleGroupId;
            json["FlashSaleId"] = this.FlashSaleId;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            // Whole numbers are read as long and then cast to int. A value outside the int range
            // wraps silently instead of throwing, because the cast is unchecked by default.
            this.FlashSaleGroupId = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "FlashSaleGroupId");
            this.FlashSaleId = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "FlashSaleId");
            base.Deserialise(json);
        }
    }

    /**
    * <summary>
    * Inform the server the user has witnessed a deal.
    * </summary>
    * <request>
    * EvneDor.Store.FlashSales.WitnessFlashSale
    * </request>
    * <response>
    * EvneDor.Store.FlashSales.GetFlashSalesResponse
    * </response>
    */
    public class WitnessFlashSale : SelnoRelRequest
    {
        public int FlashSaleGroupId;

        public int FlashSaleId;

        /// <summary>
        /// Takes the same id pair as PurchaseFlashSale and returns the same response type, so the
        /// client receives the flash sale lists again after marking a sale as seen.
        /// </summary>
        public WitnessFlashSale(int FlashSaleGroupId, int FlashSaleId)
            : base()
        {
            this.FlashSaleGroupId = FlashSaleGroupId;
            this.FlashSaleId = FlashSaleId;
        }

        /// <summary>
        /// Serialisation function used to serialise the member variables in the 
        /// base object and this one.
        /// </summary>
        protected override void SerialiseMembers(Dictionary<string,object> json)
        {
            base.SerialiseMembers(json);
            json["$classname"] = "EvneDor.Store.FlashSales.WitnessFlashSale";
            json["FlashSaleGroupId"] = this.FlashSaleGroupId;
            json["FlashSaleId"] = this.FlashSaleId;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            this.FlashSaleGroupId = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "FlashSaleGroupId");
            this.FlashSaleId = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "FlashSaleId");
            base.Deserialise(json);
        }
    }

    /**
    * <summary>
    * @Response for the get flash sale endpoint.
    * </summary>
    * <response_object>
    * EvneDor.Store.FlashSales.GetFlashSales
    * </response_object>
    */
    public class GetFlashSalesResponse : SelnoRelResponse
    {
        public FlashSaleGroup[] FlashSaleGroups; // $FlashSaleGroup[]

        public GetFlashSalesResponse()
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
            json["$classname"] = "EvneDor.Store.FlashSales.GetFlashSalesResponse";
            // The array is stored as it is and not as a list of dictionaries, so its conversion
            // depends on the serialiser that walks this dictionary.
            json["FlashSaleGroups"] = this.FlashSaleGroups;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            // A missing or null "FlashSaleGroups" key goes through SafelyToArray and ConvertArray,
            // and the cast expects ConvertArray to return a FlashSaleGroup[]. What that array
            // holds when the key is absent depends on those helpers.
            this.FlashSaleGroups = (FlashSaleGroup[])EvneDorTools.ConvertArray<FlashSaleGroup>(SafeDeserialisation.SafelyToArray(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "FlashSaleGroups")));
            base.Deserialise(json);
        }
    }

    /**
    * <summary>
    * Group of flash sales.
    * </summary>
    * <object>
    * EvneDor.Store.FlashSales.FlashSaleGroup
    * </object>
    */
    public class FlashSaleGroup : SelnoRelObject
    {
        public int FlashSaleGroupId;

        /// <summary>
        /// Priority is carried here without being interpreted. Any ordering of groups by it happens
        /// outside this class.
        /// </summary>
        public int Priority;

        public string Name;

        public FlashSale[] Sales; // $FlashSale[]

        public FlashSaleGroup()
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
            json["$classname"] = "EvneDor.Store.FlashSales.FlashSaleGroup";
            json["FlashSaleGroupId"] = this.FlashSaleGroupId;
            json["Priority"] = this.Priority;
            json["Name"] = this.Name;
            json["Sales"] = this.Sales;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            this.FlashSaleGroupId = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "FlashSaleGroupId");
            this.Priority = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Priority");
            this.Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");
            // Each element of "Sales" is converted through ConvertArray, so elements are expected
            // to be dictionaries carrying their own "$classname".
            this.Sales = (FlashSale[])EvneDorTools.ConvertArray<FlashSale>(SafeDeserialisation.SafelyToArray(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "Sales")));
            base.Deserialise(json);
        }
    }

    /**
    * <summary>
    * @base object class for all restrictions.
    * </summary>
    * <object>
    * EvneDor.Store.FlashSales.FlashSalesRestriction
    * </object>
    */
    public class FlashSalesRestriction : SelnoRelObject
    {
        public FlashSalesRestriction()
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
            json["$classname"] = "EvneDor.Store.FlashSales.FlashSalesRestriction";
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            base.Deserialise(json);
        }
        
        /// <summary>
        /// The base restriction always reports its requirement as met. Subclasses override this to
        /// add real checks, so a sale whose restrictions are all of this base type is never
        /// blocked.
        /// </summary>
        public virtual bool IsRestrictionRequirementMet
        {
            get
            {
                return true;
            }
        }
    }

    /**
    * <summary>
    * Flash sale, an individual deal.
    * </summary>
    * <object>
    * EvneDor.Store.FlashSales.FlashSale
    * </object>
    */
    public class FlashSale : SelnoRelObject
    {
        public int FlashSaleId;

        public bool SaleEnabled;

        public string Name;

        public int OriginalItemId;

        public string OriginalItemDisplayName;

        public int Priority;

        public FlashSalesRestriction[] Restrictions; // $FlashSalesRestriction[]

        public EvneDor.Store.Core.StoreCostPackage[] Costs; // $EvneDor.Store.Core.StoreCostPackage[]

        public EvneDor.Store.Core.StoreRewardPackage[] Rewards; // $EvneDor.Store.Core.StoreRewardPackage[]

        /// <summary>
        /// StartTime and EndTime are kept as long, unlike the int durations below, so large
        /// timestamp values fit. Their unit is not fixed here.
        /// </summary>
        public long StartTime;

        public long EndTime;

        public int GraceTime;

        public int RecurrenceTime;

        public int RecurrenceTotal;

        public int PurchaseTotal;

        public bool MissedNotification;

        public int DisplayNotificationDialogMaxTimes;

        public int ClientDelay;

        public NotificationInformation DialogInfo;

        public BannerInformation BannerInfo;

        public FlashSale()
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
            json["$classname"] = "EvneDor.Store.FlashSales.FlashSale";
            json["FlashSaleId"] = this.FlashSaleId;
            json["SaleEnabled"] = this.SaleEnabled;
            json["Name"] = this.Name;
            json["OriginalItemId"] = this.OriginalItemId;
            json["OriginalItemDisplayName"] = this.OriginalItemDisplayName;
            json["Priority"] = this.Priority;
            json["Restrictions"] = this.Restrictions;
            json["Costs"] = this.Costs;
            json["Rewards"] = this.Rewards;
            // The long cast has no effect because the field is already long. It states the wire
            // type explicitly.
            json["StartTime"] = this.StartTime;
            json["EndTime"] = this.EndTime;
            json["GraceTime"] = this.GraceTime;
            json["RecurrenceTime"] = this.RecurrenceTime;
            json["RecurrenceTotal"] = this.RecurrenceTotal;
            json["PurchaseTotal"] = this.PurchaseTotal;
            json["MissedNotification"] = this.MissedNotification;
            json["DisplayNotificationDialogMaxTimes"] = this.DisplayNotificationDialogMaxTimes;
            json["ClientDelay"] = this.ClientDelay;
            json["DialogInfo"] = this.DialogInfo;
            json["BannerInfo"] = this.BannerInfo;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            this.FlashSaleId = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "FlashSaleId");
            this.SaleEnabled = SafeDeserialisation.GetValueOrDefault<bool>(json, "SaleEnabled");
            this.Name = SafeDeserialisation.GetValueOrDefault<string>(json, "Name");
            this.OriginalItemId = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "OriginalItemId");
            this.OriginalItemDisplayName = SafeDeserialisation.GetValueOrDefault<string>(json, "OriginalItemDisplayName");
            this.Priority = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "Priority");
            // Restrictions is declared with the base type, but ConvertArray may produce subclasses
            // chosen from each element's "$classname", and those subclasses override
            // IsRestrictionRequirementMet.
            this.Restrictions = (FlashSalesRestriction[])EvneDorTools.ConvertArray<FlashSalesRestriction>(SafeDeserialisation.SafelyToArray(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "Restrictions")));
            this.Costs = (EvneDor.Store.Core.StoreCostPackage[])EvneDorTools.ConvertArray<EvneDor.Store.Core.StoreCostPackage>(SafeDeserialisation.SafelyToArray(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "Costs")));
            this.Rewards = (EvneDor.Store.Core.StoreRewardPackage[])EvneDorTools.ConvertArray<EvneDor.Store.Core.StoreRewardPackage>(SafeDeserialisation.SafelyToArray(SafeDeserialisation.GetValueOrDefault<List<object>>(json, "Rewards")));
            // The times are read as long with no narrowing, unlike the int fields around them.
            this.StartTime = SafeDeserialisation.GetValueOrDefault<long>(json, "StartTime");
            this.EndTime = SafeDeserialisation.GetValueOrDefault<long>(json, "EndTime");
            this.GraceTime = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "GraceTime");
            this.RecurrenceTime = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "RecurrenceTime");
            this.RecurrenceTotal = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "RecurrenceTotal");
            this.PurchaseTotal = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "PurchaseTotal");
            this.MissedNotification = SafeDeserialisation.GetValueOrDefault<bool>(json, "MissedNotification");
            this.DisplayNotificationDialogMaxTimes = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "DisplayNotificationDialogMaxTimes");
            this.ClientDelay = (int)SafeDeserialisation.GetValueOrDefault<long>(json, "ClientDelay");
            // ConvertObject returns an object that is then cast. If it yields a type other than
            // NotificationInformation, this cast throws InvalidCastException. A missing key leaves
            // the result to ConvertObject.
            this.DialogInfo = (NotificationInformation)EvneDorTools.ConvertObject(SafeDeserialisation.GetValueOrDefault<Dictionary<string,object>>(json, "DialogInfo"));
            this.BannerInfo = (BannerInformation)EvneDorTools.ConvertObject(SafeDeserialisation.GetValueOrDefault<Dictionary<string,object>>(json, "BannerInfo"));
            base.Deserialise(json);
        }
    }

    /**
    * <summary>
    * @basic notification information, this will be used in the DialogInfo in the FlashSale class.
    * </summary>
    * <object>
    * EvneDor.Store.FlashSales.NotificationInformation
    * </object>
    */
    public class NotificationInformation : SelnoRelObject
    {
        public string Title;

        public string Message;

        public string MediaURL;

        public NotificationInformation()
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
            json["$classname"] = "EvneDor.Store.FlashSales.NotificationInformation";
            json["Title"] = this.Title;
            json["Message"] = this.Message;
            json["MediaURL"] = this.MediaURL;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            this.Title = SafeDeserialisation.GetValueOrDefault<string>(json, "Title");
            this.Message = SafeDeserialisation.GetValueOrDefault<string>(json, "Message");
            this.MediaURL = SafeDeserialisation.GetValueOrDefault<string>(json, "MediaURL");
            base.Deserialise(json);
        }
    }

    /**
    * <object>
    * EvneDor.Store.FlashSales.BannerInformation
    * </object>
    */
    public class BannerInformation : SelnoRelObject
    {
        public string Message;

        public string MediaURL;

        public BannerInformation()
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
            json["$classname"] = "EvneDor.Store.FlashSales.BannerInformation";
            json["Message"] = this.Message;
            json["MediaURL"] = this.MediaURL;
        }

        /// <summary>
        /// Deserialise a JSON object into this object.
        /// </summary>
        /// <param name="json">JSON Object as a dictionary</param>
        public override void Deserialise(Dictionary<string,object> json)
        {
            this.Message = SafeDeserialisation.GetValueOrDefault<string>(json, "Message");
            this.MediaURL = SafeDeserialisation.GetValueOrDefault<string>(json, "MediaURL");
            base.Deserialise(json);
        }
    }
}
