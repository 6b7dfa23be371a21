/*
 * Builds a new, empty object from a full type name, such as one read from a server reply, so the
 * caller can fill its fields. A single static method matches the name against a fixed set of
 * string labels and runs the parameterless constructor of the matching type. Each call is
 * independent: nothing is cached, no state is shared between calls, and no call order is needed.
 * An unknown name gives null. The using directives let the store item types be named without their
 * namespace; the other types are written out in full.
 */
using System.Collections.Generic;
using EvneDor;

using EvneDor.GeoIP.GeoLocation;
using EvneDor.MiderelTrollRace.Waterfall;
using EvneDor.Leaderboards.Standard;
using EvneDor.Leaderboards.Ranked;
using EvneDor.Bulletin.Core;
using EvneDor.MiderelTrollRace.StoreItems;
using EvneDor.Store.FlashSales;
using EvneDor.Store.Core;
using EvneDor.Facebook.SignIn;
using EvneDor.Store.Cache;
using EvneDor.Ribbit.LoadBalancing;
using EvneDor.Session.Simple;
using EvneDor.StaticDataAPI.Core;
using EvneDor.Localisation.Core;
using EvneDor.GenericConfiguration.Core;
using EvneDor.SimpleIAP.SimpleVerification;
using EvneDor.Store.RewardCode;
using EvneDor.UserAccount.Common;
using EvneDor.NonSocialNetwork.SignIn;
using EvneDor.Facebook.Friends;
using EvneDor.PushNotifications.Scheduled;
using static EvneDor.AdPriority.AdPriority;


namespace EvneDor
{
    /// <summary>
    /// All behaviour is static, so callers use the class name directly and never need an instance.
    /// </summary>
    public class SelnoRelObjectCreator
    {
        private static Dictionary<string,int> jk;

        /// <summary>
        /// If Class name exists in this library, then it will return a new object of that class,
        /// otherwise null will be returned.
        /// </summary>
        /// <param name="classname"> The name of the class you would like an object of </param>
        /// <returns> An object of the class named classname, or null </returns>
        public static object CreateObject(string classname)
        {
            // A switch on a string compares for an exact, case-sensitive match, so the name must
            // carry its full namespace, for example "EvneDor.Store.Core.StoreItem" and not
            // "StoreItem"; a change in letter case or a stray space falls through to default. A
            // null classname also reaches default and gives null rather than throwing. C# rejects
            // duplicate case labels at compile time, so each name maps to exactly one type, and
            // the order of the cases has no effect on the result.
            switch (classname) {
                // These types sit directly in the EvneDor namespace that encloses this class, so
                // their short names resolve without a using directive.
                case "EvneDor.SelnoRelSession":
                    return new SelnoRelSession();
                // Error types are built the same way as ordinary responses, and nothing here tells
                // them apart; the caller has to inspect the runtime type of the result to see
                // which kind it received.
                case "EvneDor.SelnoRelError":
                    return new SelnoRelError();
                case "EvneDor.SessionAuthenticationError":
                    return new SessionAuthenticationError();
                case "EvneDor.VoidResponse":
                    return new VoidResponse();
                // The fully qualified form names exactly the type in the label, so it resolves the
                // same way whatever using directives are present and cannot clash with a
                // same-named type in another imported namespace.
                case "EvneDor.AdPriority.AdPriority.AdSectorMetaData":
                    return new EvneDor.AdPriority.AdPriority.AdSectorMetaData();
                case "EvneDor.AdPriority.AdPriority.AdSector":
                    return new EvneDor.AdPriority.AdPriority.AdSector();
                case "EvneDor.AdPriority.AdPriority.ProviderTier":
                    return new EvneDor.AdPriority.AdPriority.ProviderTier();
                case "EvneDor.AdPriority.AdPriority.GetAdPriorityResponse":
                    return new EvneDor.AdPriority.AdPriority.GetAdPriorityResponse();
                case "EvneDor.Bulletin.Core.Bulletin":
                    return new EvneDor.Bulletin.Core.Bulletin();
                case "EvneDor.Bulletin.Core.UserBulletin":
                    return new EvneDor.Bulletin.Core.UserBulletin();
                case "EvneDor.Bulletin.Core.ReceiptBulletin":
                    return new EvneDor.Bulletin.Core.ReceiptBulletin();
                case "EvneDor.Bulletin.Core.GlobalBulletin":
                    return new EvneDor.Bulletin.Core.GlobalBulletin();
                case "EvneDor.Bulletin.Core.GetActiveBulletinsResponse":
                    return new EvneDor.Bulletin.Core.GetActiveBulletinsResponse();
                case "EvneDor.Facebook.Friends.GetFacebookFriendsResponse":
                    return new EvneDor.Facebook.Friends.GetFacebookFriendsResponse();
                case "EvneDor.Facebook.Friends.FacebookFriend":
                    return new EvneDor.Facebook.Friends.FacebookFriend();
                case "EvneDor.Facebook.Friends.IdentifierMapping":
                    return new EvneDor.Facebook.Friends.IdentifierMapping();
                case "EvneDor.Facebook.SignIn.ConnectFacebookResponse":
                    return new EvneDor.Facebook.SignIn.ConnectFacebookResponse();
                case "EvneDor.Facebook.SignIn.FacebookRequiresLogin":
                    return new EvneDor.Facebook.SignIn.FacebookRequiresLogin();
                case "EvneDor.GenericConfiguration.Core.GetGenericConfigurationResponse":
                    return new EvneDor.GenericConfiguration.Core.GetGenericConfigurationResponse();
                case "EvneDor.GeoIP.GeoLocation.GetRegionInformationResponse":
                    return new EvneDor.GeoIP.GeoLocation.GetRegionInformationResponse();
                // From here on, the store item types are written by their short names and resolve
                // through the MiderelTrollRace.StoreItems using directive, though each case label
                // still carries the full namespace. If another imported namespace gained a type
                // with one of these short names, these lines would stop compiling as ambiguous,
                // while the fully qualified lines would be unaffected.
                case "EvneDor.MiderelTrollRace.StoreItems.CoinPackage":
                    return new CoinPackage();
                case "EvneDor.MiderelTrollRace.StoreItems.AchievementCostPackage":
                    return new AchievementCostPackage();
                case "EvneDor.MiderelTrollRace.StoreItems.BasicStoreItem":
                    return new BasicStoreItem();
                case "EvneDor.MiderelTrollRace.StoreItems.GenericUpgradesItem":
                    return new GenericUpgradesItem();
                case "EvneDor.MiderelTrollRace.StoreItems.GoldRewardPackage":
                    return new GoldRewardPackage();
                case "EvneDor.MiderelTrollRace.StoreItems.LeveledUpgrade":
                    return new LeveledUpgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.AllUpgrades":
                    return new AllUpgrades();
                case "EvneDor.MiderelTrollRace.StoreItems.SurfboardUpgrade":
                    return new SurfboardUpgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.JumpWheelsUpgrade":
                    return new JumpWheelsUpgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.McTrollT1Upgrade":
                    return new McTrollT1Upgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.TrollCopterUpgrade":
                    return new TrollCopterUpgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.GoldMagnetUpgrade":
                    return new GoldMagnetUpgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.TrollJuiceUpgrade":
                    return new TrollJuiceUpgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.GoldSacksUpgrade":
                    return new GoldSacksUpgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.IronRammerUpgrade":
                    return new IronRammerUpgrade();
                case "EvneDor.MiderelTrollRace.StoreItems.HelmetUpgrade":
                    return new HelmetUpgrade();
                // Each branch makes a fresh object on every call, so two calls with the same name
                // return two distinct instances, and changes to one never show in the other.
                case "EvneDor.MiderelTrollRace.StoreItems.MysteryBox":
                    return new MysteryBox();
                case "EvneDor.MiderelTrollRace.StoreItems.McTrollT1":
                    return new McTrollT1();
                case "EvneDor.MiderelTrollRace.StoreItems.TrollCopter":
                    return new TrollCopter();
                case "EvneDor.MiderelTrollRace.StoreItems.StartRocket":
                    return new StartRocket();
                case "EvneDor.MiderelTrollRace.StoreItems.SuperStartRocket":
                    return new SuperStartRocket();
                case "EvneDor.MiderelTrollRace.StoreItems.Helmet":
                    return new Helmet();
                case "EvneDor.MiderelTrollRace.StoreItems.Battery":
                    return new Battery();
                case "EvneDor.MiderelTrollRace.StoreItems.PhilosophersStoneRewardPackage":
                    return new PhilosophersStoneRewardPackage();
                case "EvneDor.MiderelTrollRace.StoreItems.HolyGrailRewardPackage":
                    return new HolyGrailRewardPackage();
                case "EvneDor.MiderelTrollRace.StoreItems.CharacterRewardPackage":
                    return new CharacterRewardPackage();
                // Parent-like types such as TrolleyPart have their own labels, so naming the
                // parent creates the parent type itself and not one of the more specific ones
                // listed after it.
                case "EvneDor.MiderelTrollRace.StoreItems.TrolleyPart":
                    return new TrolleyPart();
                case "EvneDor.MiderelTrollRace.StoreItems.TrolleyBody":
                    return new TrolleyBody();
                case "EvneDor.MiderelTrollRace.StoreItems.TrolleyWheels":
                    return new TrolleyWheels();
                case "EvneDor.MiderelTrollRace.StoreItems.TrolleyRear":
                    return new TrolleyRear();
                case "EvneDor.MiderelTrollRace.StoreItems.TrolleyAccessory":
                    return new TrolleyAccessory();
                case "EvneDor.MiderelTrollRace.StoreItems.WorldRewardPackage":
                    return new WorldRewardPackage();
                case "EvneDor.MiderelTrollRace.Waterfall.GetWaterfallResponse":
                    return new EvneDor.MiderelTrollRace.Waterfall.GetWaterfallResponse();
                // The ranked and standard leaderboard types live in separate namespaces, and the
                // label decides which one is built;
                // "EvneDor.Leaderboards.Standard.LeaderboardEntry" gives a standard entry and
                // matches nothing in the Ranked group.
                case "EvneDor.Leaderboards.Ranked.LeaderboardRank":
                    return new EvneDor.Leaderboards.Ranked.LeaderboardRank();
                case "EvneDor.Leaderboards.Ranked.GetRankedLeaderboardResponse":
                    return new EvneDor.Leaderboards.Ranked.GetRankedLeaderboardResponse();
                case "EvneDor.Leaderboards.Ranked.GetRanksListResponse":
                    return new EvneDor.Leaderboards.Ranked.GetRanksListResponse();
                // RankedLeaderboardNotReady comes back through this same path as the successful
                // ranked responses; as with the other error types, only its runtime type separates
                // it from data.
                case "EvneDor.Leaderboards.Ranked.RankedLeaderboardNotReady":
                    return new EvneDor.Leaderboards.Ranked.RankedLeaderboardNotReady();
                case "EvneDor.Leaderboards.Standard.LeaderboardEntry":
                    return new EvneDor.Leaderboards.Standard.LeaderboardEntry();
                case "EvneDor.Leaderboards.Standard.GetLeaderboardResponse":
                    return new EvneDor.Leaderboards.Standard.GetLeaderboardResponse();
                case "EvneDor.Localisation.Core.GetLocalisedStringsResponse":
                    return new EvneDor.Localisation.Core.GetLocalisedStringsResponse();
                case "EvneDor.NonSocialNetwork.SignIn.ConnectNonSocialResponse":
                    return new EvneDor.NonSocialNetwork.SignIn.ConnectNonSocialResponse();
                case "EvneDor.NonSocialNetwork.SignIn.UserNameAlreadyExists":
                    return new EvneDor.NonSocialNetwork.SignIn.UserNameAlreadyExists();
                case "EvneDor.PushNotifications.Scheduled.ScheduledNotification":
                    return new EvneDor.PushNotifications.Scheduled.ScheduledNotification();
                case "EvneDor.Ribbit.LoadBalancing.GetServerListResponse":
                    return new EvneDor.Ribbit.LoadBalancing.GetServerListResponse();
                case "EvneDor.Session.Simple.SimpleSignInResponse":
                    return new EvneDor.Session.Simple.SimpleSignInResponse();
                case "EvneDor.SimpleIAP.SimpleVerification.VerifyReceiptResponse":
                    return new EvneDor.SimpleIAP.SimpleVerification.VerifyReceiptResponse();
                case "EvneDor.StaticDataAPI.Core.GetStaticDocumentResponse":
                    return new EvneDor.StaticDataAPI.Core.GetStaticDocumentResponse();
                case "EvneDor.Store.Cache.GetStoreDataVersionResponse":
                    return new EvneDor.Store.Cache.GetStoreDataVersionResponse();
                // The return type is object, so the caller has to cast. For example, casting the
                // result for "EvneDor.Store.Core.GetStoreFrontsResponse" to
                // GetStoreFrontsResponse succeeds. A direct cast to the wrong type throws
                // InvalidCastException, and an "as" cast gives null instead.
                case "EvneDor.Store.Core.StoreCostPackage":
                    return new EvneDor.Store.Core.StoreCostPackage();
                case "EvneDor.Store.Core.StoreRewardPackage":
                    return new EvneDor.Store.Core.StoreRewardPackage();
                case "EvneDor.Store.Core.InAppPurchaseCost":
                    return new EvneDor.Store.Core.InAppPurchaseCost();
                case "EvneDor.Store.Core.StoreItem":
                    return new EvneDor.Store.Core.StoreItem();
                case "EvneDor.Store.Core.StoreFront":
                    return new EvneDor.Store.Core.StoreFront();
                case "EvneDor.Store.Core.GetStoreFrontsResponse":
                    return new EvneDor.Store.Core.GetStoreFrontsResponse();
                // PurchaseFailed, like the other error types, is simply a constructible object
                // here, and no exception is raised on its behalf.
                case "EvneDor.Store.Core.PurchaseFailed":
                    return new EvneDor.Store.Core.PurchaseFailed();
                // The flash sale group, restriction, notification and banner types each have their
                // own label, so any of them can be created by name on its own, not only as part of
                // a GetFlashSalesResponse.
                case "EvneDor.Store.FlashSales.GetFlashSalesResponse":
                    return new EvneDor.Store.FlashSales.GetFlashSalesResponse();
                case "EvneDor.Store.FlashSales.FlashSaleGroup":
                    return new EvneDor.Store.FlashSales.FlashSaleGroup();
                case "EvneDor.Store.FlashSales.FlashSalesRestriction":
                    return new EvneDor.Store.FlashSales.FlashSalesRestriction();
                case "EvneDor.Store.FlashSales.FlashSale":
                    return new EvneDor.Store.FlashSales.FlashSale();
                case "EvneDor.Store.FlashSales.NotificationInformation":
                    return new EvneDor.Store.FlashSales.NotificationInformation();
                case "EvneDor.Store.FlashSales.BannerInformation":
                    return new EvneDor.Store.FlashSales.BannerInformation();
                case "EvneDor.Store.RewardCode.RedeemRewardCodeResponse":
                    return new EvneDor.Store.RewardCode.RedeemRewardCodeResponse();
                // NoSuchRewardCode is built like any response; the caller must check the result's
                // type to tell a failed redemption from a RedeemRewardCodeResponse.
                case "EvneDor.Store.RewardCode.NoSuchRewardCode":
                    return new EvneDor.Store.RewardCode.NoSuchRewardCode();
                // A new type is only reachable by name once a case with its exact full name is
                // added here; until then a request for it falls to default and gives null.
                case "EvneDor.UserAccount.Common.BasicSocialUserInformation":
                    return new EvneDor.UserAccount.Common.BasicSocialUserInformation();
                // Any name not matched above, including null, lands here. Callers must check for
                // null before use, because casting null with "as" or to a class type gives null
                // and the failure only shows up later when a member is accessed.
                default:
                    return null;
            }
        }

    }
}
