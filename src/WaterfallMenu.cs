/*
 * Shows a ladder of rewards from WaterfallManager and grants them one step at a time after an
 * advert is watched to completion. The current step index is stored in a user setting, so progress
 * persists between visits. Rows above the index are locked and only the row at the index is
 * enabled. After a completed advert the current step's prize is granted, the index is advanced and
 * saved, and every row's locked and enabled state is refreshed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BrivaRo.Adverts;

public class WaterfallMenu : PurchaseMenuBase<WaterfallMenu> 
{
    #region Member Variables
    /// <summary>
    /// Setting key shared by the build, the prize callback and ResetWaterfallProgress.
    /// </summary>
    private const string    WATERFALL_INDEX_KEY = "WaterfallIndex";

    /// <summary>
    /// Zero-based index of the step that can be claimed next, which is also the step whose prize
    /// VideoCallback grants.
    /// </summary>
    private int m_CurrentIndex;
    private List<WaterfallListItem> m_WaterfallItems;
    
    [SerializeField] private GameObject m_LoadingIndicator;
    #endregion Member Variables

    #region Main
    protected override void InitMenu()
    {
        // The coroutine is started by name so OnDisable can stop it with the same string.
        StartCoroutine("_DelayedInit");
    }

    void OnDisable()
    {
        StopCoroutine("_DelayedInit");
    }

    private IEnumerator _DelayedInit()
    {        
        m_LoadingIndicator.SetActive( true );

        while(!WaterfallManager.WaterfallReady) {
            yield return null;
        }
        m_LoadingIndicator.SetActive( false );
        m_ListDisplay.ClearList();
        
        m_WaterfallItems = new List<WaterfallListItem>();
        // With no saved setting, the ladder starts at the first step.
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting(WATERFALL_INDEX_KEY, out m_CurrentIndex))
        {
            m_CurrentIndex = 0;
        }

        WaterfallListItem lItem = null;
        int lCount = WaterfallManager.GetWaterfallCount();
        for (int i = 0; i < lCount; ++i)
        {
            lItem = m_ListDisplay.CreateItemDisplay(m_ItemTemplate) as WaterfallListItem;
            // Rows are numbered from 1 for display. For example, with index 2, rows 0 and 1 are
            // unlocked but disabled, row 2 is enabled, and rows 3 and above are locked. The icon
            // name is the prize type's name prefixed with "Icon_".
            lItem.Init((i + 1), i == m_CurrentIndex, i > m_CurrentIndex, "Icon_" + WaterfallManager.GetWaterfallPrizeType(i), WaterfallManager.GetWaterfallPrizeAmount(i));
            m_WaterfallItems.Add(lItem);
        }

        m_ListDisplay.RefreshDisplay();
    }

    /// <summary>
    /// Resets only the saved step; an open menu keeps its in-memory index until it is rebuilt.
    /// </summary>
    public static void ResetWaterfallProgress()
    {
        SingletonMonoBehaviour<User>.Instance.SetSetting(WATERFALL_INDEX_KEY, 0);
    }

    public void PlayButtonPressed(WaterfallListItem lItem)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);
        // The tapped row is not used; the prize always comes from m_CurrentIndex in VideoCallback.
        SingletonMonoBehaviour<MiderelAdverts>.Instance.DisplayAdvert(MiderelAdverts.AdSector.WATERFALL, this.VideoCallback);
    }

    public void VideoCallback(AdvertDisplayResult lResult)
    {
        // Any result other than Complete grants nothing and leaves the index unchanged.
        if (lResult == AdvertDisplayResult.Complete) 
        {
            EvneDor.MiderelTrollRace.StoreItems.GenericUpgradesItem lItem = null;

            switch (WaterfallManager.GetWaterfallPrizeType(m_CurrentIndex))
            {
                case WaterfallManager.WaterfallPrize.Battery:
                    lItem = new EvneDor.MiderelTrollRace.StoreItems.Battery();
                    break;
                case WaterfallManager.WaterfallPrize.Coin:
                    // Coin prizes go straight to gold. Every other listed prize type becomes a
                    // utility item whose Value is the prize amount.
                    SingletonMonoBehaviour<User>.Instance.AddGold(WaterfallManager.GetWaterfallPrizeAmount(m_CurrentIndex));
                    break;
                case WaterfallManager.WaterfallPrize.Helmet:
                    lItem = new EvneDor.MiderelTrollRace.StoreItems.Helmet();
                    break;
                case WaterfallManager.WaterfallPrize.McTrollT1:
                    lItem = new EvneDor.MiderelTrollRace.StoreItems.McTrollT1();
                    break;
                case WaterfallManager.WaterfallPrize.Rocket:
                    lItem = new EvneDor.MiderelTrollRace.StoreItems.StartRocket();
                    break;
                case WaterfallManager.WaterfallPrize.SuperRocket:
                    lItem = new EvneDor.MiderelTrollRace.StoreItems.SuperStartRocket();
                    break;
                case  WaterfallManager.WaterfallPrize.Trollcopter:
                    lItem = new EvneDor.MiderelTrollRace.StoreItems.TrollCopter();
                    break;
            }
            if (lItem != null)
            {
                lItem.Value = WaterfallManager.GetWaterfallPrizeAmount(m_CurrentIndex);
                SingletonMonoBehaviour<User>.Instance.UtilityPurchased(lItem);
            }
            // The index advances even past the last step, after which no row is enabled.
            m_CurrentIndex++;
            SingletonMonoBehaviour<User>.Instance.SetSetting(WATERFALL_INDEX_KEY, m_CurrentIndex);
            for (int i = 0; i < m_WaterfallItems.Count; ++i)
            {
                m_WaterfallItems[i].SetLocked(i > m_CurrentIndex);
                m_WaterfallItems[i].SetEnabled(i == m_CurrentIndex);
            }
            UpdateGold();
        }
    }
    #endregion Main
}
