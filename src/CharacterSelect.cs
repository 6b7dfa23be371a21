/*
 * Runs the character shop screen. Once the store fronts are ready, it fills the inherited list
 * with one row per item of the "Characters" store front and unlocks any item that has no cost. It
 * then shows the user's current character in a 3D overlay. Selecting a row goes through
 * OnSelectionChanged into UpdatePreviewForCharacter, which either shows the price and buy button
 * for a locked character or makes an owned one active. The buy button hands the selected item to
 * StoreFrontManager and updates the view from the result, and m_Selected ties selection, purchase
 * and the active-character choice on disable together.
 */
using UnityEngine;
using System.Collections;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace.StoreItems;
using System.Collections.Generic;

public class CharacterSelect : PurchaseMenuBase<CharacterSelect>
{
    [SerializeField]
    private GameObject m_PreviewMarker;
    [SerializeField]
    private UILabel m_NameLabel;
    [SerializeField]
    private UILabel m_DescriptionLabel;
    [SerializeField]
    private UILabel m_PriceLabel;
    [SerializeField]
    private GameObject m_CoinIcon;
    [SerializeField]
    private UIButton m_BuyButton;
    [SerializeField]
    private GameObject m_AllCharactersDisplay;
    [SerializeField]
    private GameObject m_CharacterOverlayDisplay;
    [SerializeField]
    private GameObject m_LoadingIndicator;

    /// <summary>
    /// Holds the last row the list reported, which can be a row that was just deselected; the buy
    /// handler and OnDisable read it.
    /// </summary>
    SelectableListItem m_Selected;

    /// <summary>
    /// Uses the name of the CombinedShop singleton's game object instead of a name of this object's
    /// own.
    /// </summary>
    protected override string MenuName
    {
        get
        {
            return SingletonMonoBehaviour<CombinedShop>.Instance.gameObject.name;
        }
    }

    void OnDisable()
    {
        // Both coroutines are started by string name, which is what lets StopCoroutine by name
        // halt them if the menu closes while it is still waiting.
        StopCoroutine( "_IntialDisplay" );
        StopCoroutine( "_DelayedInit" );
        if( CharacterOverlayController.Instance != null )
        {
            CharacterOverlayController.Instance.Deactivate();
        }

        // On leaving, a selected character that the user owns becomes the active one, while a
        // locked selection leaves the active character unchanged. The item's first reward is taken
        // to be the character package.
        if( m_Selected != null && m_Selected.Data != null )
        {
            CharacterRewardPackage package = ( m_Selected.Data as StoreItem ).Rewards[ 0 ] as CharacterRewardPackage;
            if( User.Instance.IsCharacterUnlocked( package.Character ) )
            {
                User.Instance.SetActiveCharacter( package );
            }
        }
    }

    protected override void InitMenu()
    {
        // Back from this menu goes to "MainMenu". List building is deferred to a coroutine because
        // the store data may not be loaded yet.
        OverrideReturnMenu( "MainMenu" );
        StartCoroutine( "_DelayedInit" );
    }

    IEnumerator _DelayedInit()
    {
        m_LoadingIndicator.SetActive( true );

        // Polls once per frame with the loading indicator shown. There is no timeout, so the
        // screen waits for as long as the store fronts are not ready.
        while( !StoreFrontManager.StoreFrontsReady )
        {
            yield return null;
        }

        m_LoadingIndicator.SetActive( false );

        Debug.Log( "Starting list population" );

        // Rows are rebuilt each time InitMenu runs, after the list is cleared.
        m_ListDisplay.ClearList();

        StoreFront _storeFront = StoreFrontManager.GetStoreFront( "Characters" );

        CharacterRewardPackage _package = null;
        AlertableListItem lItem = null;

        // Adds one row per store item, in store order. Each row carries its StoreItem as data,
        // which OnSelectionChanged and PurchaseCharacterPressed later read back.
        for( int i = 0; i < _storeFront.Items.Length; i++ )
        {
            _package = _storeFront.Items[ i ].Rewards[ 0 ] as CharacterRewardPackage;

            lItem = m_ListDisplay.CreateItemDisplay( m_ItemTemplate ) as AlertableListItem;
            lItem.Init(
                SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( _package.GetNameLocalizationKey() ),
                _storeFront.Items[ i ],
                false, // we dont want to display an alert at this stage ever, so just force false here
                false );

            // if this item has no price we want to make sure we unlock it in the user's account
            if( _storeFront.Items[ i ].Costs.Length == 0 )
            {
                User.Instance.UnlockCharacter( _package.Character );
            }
        }

        // Repositions the table once, after all rows exist.
        m_ListDisplay.RefreshDisplay();

        Debug.Log( "List init complete." );

        // The preview starts only after the list is built, and it is also started by name so that
        // OnDisable can stop it.
        StartCoroutine( "_IntialDisplay" );
    }

    IEnumerator _IntialDisplay()
    {
        // wait for character overlay controller
        while( CharacterOverlayController.Instance == null )
        {
            yield return null;
        }

        // Activated here, before UpdatePreviewForCharacter calls ShowCharacter on it.
        CharacterOverlayController.Instance.Activate();

        // Previews the saved current character with an empty cost and no IAP cost, so ownership is
        // checked against the unlock system only.
        UpdatePreviewForCharacter( User.Instance.LoadCurrentCharacter(), string.Empty, null );

        // Price and buy button are hidden even when the current character is locked, so nothing
        // can be bought until a row is picked. The preview marker is left as
        // UpdatePreviewForCharacter set it.
        m_PriceLabel.gameObject.SetActive( false );
        m_BuyButton.gameObject.SetActive( false );
    }

    public override void OnSelectionChanged( SelectableListItem lSelected )
    {
        base.OnSelectionChanged( lSelected );

        m_Selected = lSelected;

        // The row's data is the StoreItem attached in _DelayedInit.
        StoreItem _item = lSelected.Data as StoreItem;

        // The first cost decides the price text. A coin cost shows its coin count (500 coins gives
        // "500"), any other first cost is priced through InAppPurchaseManager as an in-app
        // purchase, and no cost gives an empty string.
        if( _item.Costs != null && _item.Costs.Length > 0 )
        {
            if( _item.Costs[ 0 ] is CoinPackage )
            {
                UpdatePreviewForCharacter( _item.Rewards[ 0 ] as CharacterRewardPackage, ( _item.Costs[ 0 ] as CoinPackage ).Coins.ToString(), null );
            }
            else
            {
                InAppPurchaseCost iap = _item.Costs[ 0 ] as InAppPurchaseCost;
                UpdatePreviewForCharacter( _item.Rewards[ 0 ] as CharacterRewardPackage, InAppPurchaseManager.Instance.GetCostOfItem( iap ), iap );
            }
        }
        else
        {
            UpdatePreviewForCharacter( _item.Rewards[ 0 ] as CharacterRewardPackage, string.Empty, null );
        }
    }

    public void PurchaseCharacterPressed()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue( AudioCueName.menu_select );

        // Uses the last row the list reported, and reads the item again inside the callback to
        // decide any refund.
        StoreItem _item = m_Selected.Data as StoreItem;

        StoreFrontManager.PurchaseItem( _item, ( bool lResult ) =>
           {
               // On success, a coin price is logged against the characters refund, and for an
               // in-app cost gold is refunded only when the "all" character is now unlocked. Then
               // the gold display is updated and every purchase widget is hidden.
               if( lResult )
               {
                   if( _item.Costs.Length > 0 && _item.Costs[ 0 ] != null )
                   {
                       if( _item.Costs[ 0 ] is CoinPackage )
                       {
                           User.Instance.LogMoneyForCharactersRefund( ( _item.Costs[ 0 ] as CoinPackage ).Coins );
                       }
                       else if( _item.Costs[ 0 ] is InAppPurchaseCost )
                       {
                           // check to see if we can refund the cost of the all characters purchase
                           // this will only be available if the player has purchased the all characters
                           // attribute as an individualc character
                           if( User.Instance.IsCharacterUnlocked( "all" ) )
                           {
                               User.Instance.RefundGoldFromCharactersPurchase();
                           }
                       }
                   }

                   UpdateGold();
                   m_PriceLabel.gameObject.SetActive( false );
                   m_BuyButton.gameObject.SetActive( false );
                   m_PreviewMarker.SetActive( false );
               }
               else if( _item.Costs[ 0 ] is CoinPackage )
               {
                   // A failed coin purchase offers to open the gold purchase flow, while a failed
                   // in-app purchase shows nothing here.
                   MessagePopup.ShowYesNoMessage(
                       SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.menu_store_cannot_afford_title ),
                       SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.menu_store_cannot_afford_text ),
                       SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.menu_store_buy_button_yes ),
                       SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.menu_store_buy_button_no ),
                       ( bool lConfirm ) =>
                       {
                           if( lConfirm )
                           {
                               BuyGoldPressed();
                           }
                       } );
               }
           } );
    }

    /// <summary>
    /// Fills the name and description and decides whether the user owns the character. It then
    /// either makes the character active or shows lCost with the buy button, and in both cases it
    /// toggles the all-characters panel and shows the character in the overlay.
    /// </summary>
    void UpdatePreviewForCharacter( CharacterRewardPackage lCharacter, string lCost, InAppPurchaseCost lIAPCost )
    {
        m_NameLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( lCharacter.GetNameLocalizationKey() );
        m_DescriptionLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( lCharacter.GetDescriptionLocalizationKey() );

        bool characterUnlocked = false;

        // if item has an IAP cost, it's an all characters item... we need to query it with the IAP plugin
        if( lIAPCost != null )
        {
            // An IAP-priced item counts as owned only if its product is non-consumable and either
            // the store reports at least one purchase of it or the unlock system already has the
            // character.
            characterUnlocked = ( lIAPCost.IsNonConsumable && ( InAppPurchaseManager.Instance.GetProductCount( lIAPCost ) > 0 || User.Instance.IsCharacterUnlocked( lCharacter.Character ) ) );
        }
        else // otherwise it can be queried with our unlock system
        {
            characterUnlocked = User.Instance.IsCharacterUnlocked( lCharacter.Character );
        }

        // if we now have the character set the active character, hide the price,
        if( characterUnlocked )
        {
            m_PriceLabel.gameObject.SetActive( false );
            m_BuyButton.gameObject.SetActive( false );
            m_PreviewMarker.SetActive( false );

            // Previewing an owned character also makes it the active one, so browsing owned rows
            // changes the active character straight away.
            User.Instance.SetActiveCharacter( lCharacter );
        }
        else // we dont have this character so display the cost for it
        {
            m_BuyButton.gameObject.SetActive( true );

            m_PriceLabel.gameObject.SetActive( true );
            // Only null falls back to "I.A.P". An empty cost string, as passed for free items and
            // for the first preview, leaves the label blank.
            m_PriceLabel.text = lCost != null ? lCost : "I.A.P";
            m_PreviewMarker.SetActive( true );
        }

        // Shown for the character id "all" in any letter case, such as "All" or "ALL".
        m_AllCharactersDisplay.SetActive( lCharacter.Character.Equals( "all", System.StringComparison.OrdinalIgnoreCase ) );

        // Needs the overlay controller to exist, which is why _IntialDisplay waits for it before
        // the first call.
        CharacterOverlayController.Instance.ShowCharacter( lCharacter.Character, true );
        m_CharacterOverlayDisplay.SetActive( true );
    }
}
