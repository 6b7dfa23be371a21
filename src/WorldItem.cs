/*
 * A wide row for worlds that can show itself as purchased, with every buying widget hidden and an
 * optional tick.
 */
using UnityEngine;

public class WorldItem : WideItemDisplay
{

    [SerializeField]
    private GameObject m_PurchasedTick;

    public void SetPurchased( bool lIndicatePurchase )
    {
        SetDataRealMoney( null );
        m_BuyButton.SetActive( false );
        // Passing false leaves the tick as it was, since nothing here hides it.
        if( lIndicatePurchase )
        {
            m_PurchasedTick.SetActive( true );
        }
    }

}
