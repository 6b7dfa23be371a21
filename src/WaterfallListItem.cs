/*
 * Shows one step of a waterfall reward list, with its icon, index, reward amount and lock state.
 * While the row is enabled, a coroutine checks once a second whether a waterfall advert can play
 * and sets the play button and no-video marker to match. PlayPressed checks again before passing
 * this row to WaterfallMenu.
 */
using UnityEngine;
using System.Collections;

public class WaterfallListItem : SelectableListItem
{
    
    [Header( "- Waterfall Stuff -" )]
    [SerializeField]
    private UISprite m_IconSprite;
    [SerializeField]
    private UILabel m_IndexLabel;
    [SerializeField]
    private UILabel m_RewardLabel;
    [SerializeField]
    private GameObject m_ButtonEnabled;
    [SerializeField]
    private GameObject m_ButtonDisabled;
    [SerializeField]
    private GameObject m_NoVideoSprite;

    [SerializeField]
    private GameObject m_LockSprite;

    bool m_Enabled;

    IEnumerator _UpdateTick()
    {
        while( true )
        {
            if( m_Enabled )
            {
                if( MiderelAdverts.Instance.IsAdSectorAvailable( MiderelAdverts.AdSector.WATERFALL ) )
                {
                    m_NoVideoSprite.SetActive( false );
                    m_ButtonDisabled.SetActive( false );
                    m_ButtonEnabled.SetActive( true );
                }
                else
                {
                    m_NoVideoSprite.SetActive( true );
                    m_ButtonDisabled.SetActive( true );
                    m_ButtonEnabled.SetActive( false );
                }
            }

            // Checks once per second, and SetEnabled(false) stops the loop.
            yield return new WaitForSeconds( 1f );
        }
    }

    public void Init( int lIndex, bool lEnabled, bool lLocked, string lRewardSprite, int lRewardAmount )
    {
        m_IconSprite.spriteName = lRewardSprite;
        m_RewardLabel.text = lRewardAmount.ToString();

        m_IndexLabel.text = lIndex.ToString();

        SetLocked( lLocked );

        SetEnabled( lEnabled );
    }

    public void SetLocked( bool lLocked )
    {
        m_LockSprite.SetActive( lLocked );
    }

    public void SetEnabled( bool lEnabled )
    {
        // The no-video marker is cleared here and is only set again by the tick.
        m_NoVideoSprite.SetActive( false );
        m_ButtonDisabled.SetActive( !lEnabled );
        m_ButtonEnabled.SetActive( lEnabled );
        m_Enabled = lEnabled;

        if( m_Enabled )
        {
            // Started and stopped by name, which is what lets StopCoroutine halt it.
            StartCoroutine( "_UpdateTick" );
        }
        else
        {
            StopCoroutine( "_UpdateTick" );
        }
    }

    public void PlayPressed()
    {
        // Availability is checked again at press time because it may have changed since the last
        // tick.
        if( MiderelAdverts.Instance.IsAdSectorAvailable( MiderelAdverts.AdSector.WATERFALL ) )
        {
            WaterfallMenu.Instance.PlayButtonPressed( this );
        }
    }
}
