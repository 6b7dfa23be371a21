/*
 * Groups ad network providers into a named placement, in a configured priority order. The
 * constructor keeps only the providers named in that order. showAd hands the ad to the first
 * provider that has one ready and logs an "AdvertShown" metric. When no provider is ready it logs
 * "AdvertFailedToShow" and reports Failed to the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using EvneDor.AdPriority;


namespace BrivaRo.Adverts
{
    public class FFAdSector
    {
        private FFAdSector()
        {
        }

        /// <summary>
        /// The order array sets the priority. Names are matched case-insensitively. Names that
        /// match no plugin are dropped, and a plugin named twice in the order is added twice.
        /// </summary>
        public FFAdSector(string name, AdType type, string[] order, List<IAdProvider> plugins)
        {
            SelnoRelAdManager.DebugLog("Create Ad Sector " + name);
            sectorName = name;
            sectorType = type;
            _providers = new List<IAdProvider>(order.Length);
            for (int j = 0; j < order.Length; j++)
            {
                for (int i = 0; i < plugins.Count; i++)
                {
                    if (plugins[i].getName().ToLower().Equals(order[j].ToLower()))
                    {
                        _providers.Add(plugins[i]);
                        // Stops at the first plugin with that name, so among plugins that share a
                        // name only the first is used.
                        break;
                    }
                }
            }
            SelnoRelAdManager.DebugLog("Create Ad Sector " + name + " Complete");
        }

        public string sectorName { get; private set; }
        public AdType sectorType { get; private set; }

        public EvneDor.AdPriority.AdPriority.AdSectorMetaData metaData;

        private List<IAdProvider> _providers;

        public enum AdType
        {
            Unknown,
            Interstitial,
            RewardedVideo,
            OfferWall
        }

        /// <summary>
        /// True when at least one provider can show an ad of this sector's type right now.
        /// </summary>
        public bool isReady()
        {
            for (int i = 0; i < _providers.Count; i++)
            {
                if (_providers[i].isAvailable(sectorType))
                {
                    return true;
                }
            }
            return false;
        }

        public void showAd(Action<AdvertDisplayResult> callback)
        {
            bool foundAd = false;
            for (int i = 0; i < _providers.Count; i++)
            {
                if (_providers[i].isAvailable(sectorType))
                {
                    MetricsManager.LogEventWithParameters("AdvertShown", new Dictionary<string, string>
                    {
                        {"Network", _providers[i].getName()},
                        {"Space", sectorName}
                    });
                    SelnoRelAdManager.DebugLog("Shwoing advert with provider: " + _providers[i].getName());
                    // The provider now owns the callback. This method does not invoke it on the
                    // success path.
                    _providers[i].showAd(sectorType, callback);
                    foundAd = true;
                    break;
                }
            }
            // The callback is called here only when no provider was available. A null callback is
            // allowed.
            if (!foundAd)
            {
                MetricsManager.LogEventWithParameters("AdvertFailedToShow", new Dictionary<string, string>
                {
                    {"Space", sectorName}
                });
                if (callback != null)
                {
                    callback.Invoke(AdvertDisplayResult.Failed);
                }
            }
        }
    }
}
