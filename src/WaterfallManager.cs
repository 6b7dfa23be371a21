/*
 * Holds one static copy of a server-supplied waterfall prize list and answers prize type, amount
 * and count queries from it. GetWaterfallRewards sends a GetWaterfall request through the
 * GameController sender. On success it keeps the response and saves its serialised form in the
 * user settings. LoadCached rebuilds the data from that setting or, when none is stored, from
 * bundled text. While the data is unset, including during a pending request, the getters return
 * None, 0 and 0.
 */
using System.Collections.Generic;
using UnityEngine;
using EvneDor.MiderelTrollRace.Waterfall;
using EvneDor.MiderelTrollRace;
using EvneDor.MiniJSON;
using EvneDor;
using EvneDor.MiderelTrollRace.StoreItems;

public class WaterfallManager
{
    /// <summary>
    /// The response is kept as serialised text under this setting key, written by both
    /// GetWaterfallRewards and LoadCached.
    /// </summary>
    const string CACHED_WATERFALL_DATA_KEY = "CachedWaterfallData_GetWaterfall";
    const string PRECACHED_WATERFALL = "PreCached_Waterfall";

    static GetWaterfallResponse m_WaterfallData;
    /// <summary>
    /// When assigned, LoadCached uses this asset instead of the Resources one whenever no cache is
    /// stored.
    /// </summary>
    public static TextAsset PreCachedData;

    /// <summary>
    /// GetWaterfallPrizeType casts ids straight to this enum, so an id with no member still
    /// converts but matches no named value.
    /// </summary>
    public enum WaterfallPrize
    {
        None = 0,
        Coin = 32768,
        McTrollT1 = 32769,
        Trollcopter = 32770,
        Rocket = 32771,
        SuperRocket = 32772,
        Helmet = 32773,
        Battery = 32774,
    }

    static bool m_WaterfallReady = true;

    public static bool WaterfallReady
    {
        get
        {
            return m_WaterfallReady;
        }
    }

    public static void GetWaterfallRewards()
    {
        BasicSelnoRelter.Options options = new BasicSelnoRelter.Options();

        options.networkErrorAsSelnoRelError = true;

        BasicSelnoRelter sender = GameController.Instance.SelnoRelter;

        GetWaterfall request = new GetWaterfall();

        // Cleared before sending, so the getters return defaults until the response arrives; an
        // error puts the data held before back.
        GetWaterfallResponse lPreviousData = m_WaterfallData;
        m_WaterfallData = null;

        // Runs when the request completes; on success the stored cache is overwritten, so a later
        // LoadCached reads the newest list.
        request.selnorelRequestCompleteCallback = delegate(SelnoRelRequest lRequest)
        {
            Debug.Log("Waterfall request response:");

            if (lRequest.selnorelError != null)
            {
                Debug.Log("There was error: " + lRequest.selnorelError.message);
                m_WaterfallData = lPreviousData;
            }
            else
            {
                Debug.Log("No error, cast out the response.");

                m_WaterfallData = (GetWaterfallResponse)lRequest.selnorelResponse;

                string data = m_WaterfallData.Serialise();

                User.Instance.SetSetting(CACHED_WATERFALL_DATA_KEY, data);
            }
        };

        sender.Send(request, options);
    }

    public static void LoadCached()
    {
        string data;

        // Stored data takes priority. When none exists, the pre-cached data, or without it the
        // bundled Resources asset, is read and saved as the cache.
        if (!User.Instance.GetSetting(CACHED_WATERFALL_DATA_KEY, out data))
        {
            TextAsset asset = PreCachedData != null ? PreCachedData : Resources.Load<TextAsset>(PRECACHED_WATERFALL);
            data = asset.text;
            User.Instance.SetSetting(CACHED_WATERFALL_DATA_KEY, data);
        }

        // Each call replaces the data in use with a freshly deserialised object.
        m_WaterfallData = new GetWaterfallResponse();
        m_WaterfallData.Deserialise(Json.Deserialize(data) as Dictionary<string, object>);
        m_WaterfallReady = true;
    }

    public static WaterfallPrize GetWaterfallPrizeType(int lIndex)
    {
        // Unloaded data or an index outside the array gives None; the type and amount arrays are
        // bounds-checked separately.
        if (m_WaterfallData != null && lIndex >= 0 && lIndex < m_WaterfallData.ItemTypeId.Length)
        {
            return (WaterfallPrize)(m_WaterfallData.ItemTypeId[lIndex]);
        }
        else
        {
            return WaterfallPrize.None;
        }
    }

    public static int GetWaterfallPrizeAmount(int lIndex)
    {
        if (m_WaterfallData != null && lIndex >= 0 && lIndex < m_WaterfallData.ItemAmount.Length)
        {
            return m_WaterfallData.ItemAmount[lIndex];
        }
        else
        {
            return 0;
        }
    }

    public static int GetWaterfallCount()
    {
        if (m_WaterfallData != null)
        {
            // Counts ItemTypeId entries only.
            return m_WaterfallData.ItemTypeId.Length;
        }

        return 0;
    }
}
