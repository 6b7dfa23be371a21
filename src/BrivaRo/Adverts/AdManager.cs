/*
 * Defines the contracts for showing ads. IAdManager shows an ad for a named sector, reports an
 * AdvertDisplayResult through its callback and is told about pause changes. IAdProvider is a
 * single ad source that is set up from a key-value dictionary, queried per FFAdSector.AdType and
 * can be switched on or off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Adverts
{
    public enum AdvertDisplayResult
    {
        Complete,
        Skipped,
        Failed,
        NotReady,
        Unknown
    }

    public interface IAdManager
    {
        void showAd(string lSectorName, Action<AdvertDisplayResult> callback);
        bool isAdSectorAvailable(string lSectorName);
        void handleActiveStateChange(bool paused);
    }

    public interface IAdProvider
    {
        void init(Dictionary<string, object> lInitData);
        string getName();
        bool isAvailable(FFAdSector.AdType type);
        void showAd(FFAdSector.AdType type, Action<AdvertDisplayResult> callback);
        bool isEnabled();
        void setEnabled(bool lEnabled);
    }
}
