/*
 * Drives a wide shop row that is either a header or an item with a name, description, icon and one
 * of several price displays. After Init, the owner calls one of the SetData or cost methods, and
 * each shows its own widgets while hiding the others. PurchasePressed forwards to the buy callback
 * given in Init, and selection swaps which scale tween is active.
 */
using UnityEngine;
using System;

public class WideItemDisplay : SelectableListItem
{
    [Header( "- Common -" )]
    [SerializeField]
    private UISprite m_IconSprite;
    [SerializeField]
    private TweenScale m_ScaleTween;
    [SerializeField]
    private TweenScale m_SelectedScaleTween;
    [SerializeField]
    private UILabel m_NameLabel;
    [SerializeField]
    private UILabel m_DescLabel;
    [SerializeField]
    private GameObject m_HeaderSprite;
    [SerializeField]
    private UILabel m_HeaderLabel;
    [SerializeField]
    protected GameObject m_BuyButton;

    [Header( "- Progress -" )]
    [SerializeField]
    private UILabel m_Count;

    [SerializeField]
    private ClippedProgressBar m_Progress;

    [Header( "- Price -" )]
    [SerializeField]
    private UILabel m_SoftPriceLabel;
    [SerializeField]
    private UILabel m_IAPPriceLabel;

    /// <summary>
    /// Receives this row when its buy button is pressed. It may be null.
    /// </summary>
    Action<WideItemDisplay> m_BuyCallback;

    public void InitAsHeader( string lName )
    {
        m_HeaderLabel.text = lName;
        m_HeaderSprite.SetActive( true );
        m_HeaderLabel.gameObject.SetActive( true );
        m_Progress.gameObject.SetActive( false );
        m_SoftPriceLabel.gameObject.SetActive( false );
        m_Count.gameObject.SetActive( false );
        m_IAPPriceLabel.gameObject.SetActive( false );
        m_NameLabel.gameObject.SetActive( false );
        m_IconSprite.gameObject.SetActive( false );

        // Headers show only the header label and sprite and cannot be selected.
        SetSelectable( false );
    }

    public void Init( string lName, string lDesc, string lSprite, object lData, Action<WideItemDisplay> lBuyCallback )
    {
        // A null or empty sprite name leaves the current icon in place.
        if( !string.IsNullOrEmpty( lSprite ) )
        {
            m_IconSprite.spriteName = lSprite;
        }

        m_NameLabel.text = lName;
        m_DescLabel.text = lDesc;

        m_HeaderSprite.SetActive( false );
        m_HeaderLabel.gameObject.SetActive( false );

        SetSelectable( true );

        // List owners read this back through Data.
        m_Data = lData;
        m_BuyCallback = lBuyCallback;
    }

    public void SetDataProgress( float lProgress, int lCost )
    {

        m_Progress.gameObject.SetActive( true );
        m_Count.gameObject.SetActive( false );
        m_IAPPriceLabel.gameObject.SetActive( false );

        // Below 1 the cost is shown, so 0.4 with cost 250 shows "250". At 1 or more, both the
        // price and the buy button are hidden, and nothing in this class shows the buy button
        // again.
        if( lProgress < 1f )
        {
            m_SoftPriceLabel.gameObject.SetActive( true );
            m_SoftPriceLabel.text = lCost.ToString();
        }
        else
        {
            m_SoftPriceLabel.gameObject.SetActive( false );
            if( m_BuyButton != null )
            {
                m_BuyButton.SetActive( false );
            }
        }

        m_Progress.value = lProgress;
    }

    public void SetDataCount( int lCount, int lCost )
    {
        m_Count.gameObject.SetActive( true );
        m_SoftPriceLabel.gameObject.SetActive( true );
        m_Progress.gameObject.SetActive( false );
        m_IAPPriceLabel.gameObject.SetActive( false );

        m_Count.text = lCount.ToString();
        m_SoftPriceLabel.text = lCost.ToString();
    }

    public void SetSoftCost( int lCost )
    {
        // A cost of 0 or less hides the label, so 0 hides it while 150 shows "150".
        m_SoftPriceLabel.gameObject.SetActive( lCost > 0 );
        m_Count.gameObject.SetActive( false );
        m_Progress.gameObject.SetActive( false );
        m_IAPPriceLabel.gameObject.SetActive( false );

        m_SoftPriceLabel.text = lCost.ToString();
    }

    public void SetDataRealMoney( string lCost )
    {

        // null means no purchase is offered, so the buy button and every price widget are hidden.
        // Unlike in SetDataProgress, m_BuyButton is used here without a null check.
        if( lCost == null )
        {
            m_BuyButton.SetActive( false );
            m_IAPPriceLabel.gameObject.SetActive( false );
            m_Count.gameObject.SetActive( false );
            m_SoftPriceLabel.gameObject.SetActive( false );
            m_Progress.gameObject.SetActive( false );
        }
        else
        {
            m_IAPPriceLabel.gameObject.SetActive( true );
            m_Count.gameObject.SetActive( false );
            m_SoftPriceLabel.gameObject.SetActive( false );
            m_Progress.gameObject.SetActive( false );
            m_IAPPriceLabel.text = lCost;
        }
    }

    public void PurchasePressed()
    {
        if( m_BuyCallback != null )
        {
            m_BuyCallback( this );
        }
    }

    public override void OnItemSelected()
    {
        base.OnItemSelected();

        // Only one scale tween is enabled at a time: the selected one while selected, the normal
        // one otherwise.
        m_ScaleTween.enabled = false;
        m_SelectedScaleTween.enabled = true;
    }

    public override void OnItemDeselected()
    {
        base.OnItemDeselected();

        m_ScaleTween.enabled = true;
        m_SelectedScaleTween.enabled = false;
    }

}
