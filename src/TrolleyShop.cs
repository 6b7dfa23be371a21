/*
 * Drives the trolley-part shop, which has a list of parts and a 3D preview the player can rotate.
 * InitMenu starts _DelayedInit, which waits for the store fronts, builds a header plus item rows
 * for four categories, and then starts _InitPreviewDisplay. That coroutine waits for the overlay
 * trolley model and selects the first listed item. OnSelectionChanged puts the chosen part on the
 * preview config and shows one of three layouts: owned, achievement-locked, or buy with coins.
 * m_Selected and m_DefaultItem hold state across these steps, and OnDisable saves the preview
 * config and stops both coroutines.
 */
using UnityEngine;
using System.Collections;
using EvneDor.Store.Core;
using EvneDor.MiderelTrollRace.StoreItems;

public class TrolleyShop : PurchaseMenuBase<TrolleyShop>
{
	[SerializeField] private UIEventListener 		m_TrolleyDrager;
	[SerializeField] private UILabel	 			m_NameLabel;
	[SerializeField] private UILabel	 			m_DescriptionLabel;
	[SerializeField] private UILabel	 			m_PriceLabel;
	[SerializeField] private GameObject				m_PreviewLabel;
	[SerializeField] private GameObject				m_BuyButton;
	[SerializeField] private GameObject				m_Overlay;
	[SerializeField] private GameObject				m_LoadingIndicator;
	
	/// <summary>
	/// The item shown in the preview, which PurchasePartPressed buys; it is cleared when the player
	/// goes back.
	/// </summary>
	SelectableListItem								m_Selected;
	/// <summary>
	/// Set to the first item row that DisplayStoreFront creates while this is null;
	/// _InitPreviewDisplay selects it.
	/// </summary>
	SelectableListItem								m_DefaultItem;
	
	protected override string MenuName
	{
		get { return CombinedShop.Instance.gameObject.name; }
	}
	
	bool ForceUnlocked
	{
		get { return false; }
	}
	
	public override void OnEnable( )
	{
		base.OnEnable( );
		// Forces white ambient light while the shop is enabled.
		RenderSettings.ambientLight = Color.white;
	}
	
	void OnDisable( )
	{
		if( OverlayTrolley.Instance != null )
		{
			User.Instance.SaveTrolleyConfig( OverlayTrolley.Instance.Model.TrolleyConfig );
		}
		TrolleyOverlayController.Instance.Deactivate( );
		
		// StopCoroutine with a string stops only coroutines started with that string, which is how
		// both are started here.
		StopCoroutine( "_InitPreviewDisplay" );
		StopCoroutine( "_DelayedInit" );
	}
	
	protected override void InitMenu( )
	{
		OverrideReturnMenu("MainMenu");
		
		// Started by name so OnDisable can stop it by name.
		StartCoroutine( "_DelayedInit" );
	}
	
	IEnumerator _DelayedInit( )
	{
		m_LoadingIndicator.SetActive( true );
		m_Overlay.SetActive( false );
		
		// Polls once per frame, and the loading indicator stays visible until the store fronts are
		// ready.
		while( !StoreFrontManager.StoreFrontsReady )
		{
			yield return null;
		}
		
		m_LoadingIndicator.SetActive( false );
		
		// The list is cleared first so opening the shop again does not add duplicate rows.
		m_ListDisplay.ClearList( );
		
		// The order of these calls sets the list order, so the default selection is the first item
		// of the first non-empty category that is not skipped.
		DisplayStoreFront( "Trolley Bodies", LocalisationEnum.upgrade_category_visual_body );
		DisplayStoreFront( "Trolley Wheels", LocalisationEnum.upgrade_category_visual_wheels );
		DisplayStoreFront( "Trolley Rears", LocalisationEnum.upgrade_category_visual_rear );
		DisplayStoreFront( "Trolley Accessories", LocalisationEnum.upgrade_category_visual_accessory	 );
		
		m_ListDisplay.RefreshDisplay( );
		StartCoroutine( "_InitPreviewDisplay" );
	}
	
	IEnumerator _InitPreviewDisplay()
	{
		TrolleyOverlayController.Instance.Activate( );
		
		m_TrolleyDrager.onDrag 		= OnDrag;
		m_TrolleyDrager.onDragEnd 	= OnDragEnd;
		
		m_Overlay.SetActive( true );
		m_BuyButton.SetActive( false );
        m_PriceLabel.gameObject.SetActive( false );
        m_NameLabel.text = string.Empty;
        m_DescriptionLabel.text = string.Empty;
		
		// Waits frame by frame until both the overlay trolley and its Model exist before touching
		// the config.
		while( OverlayTrolley.Instance == null || OverlayTrolley.Instance.Model == null )
		{
			yield return null;
		}
		
		// Reloads the cached config before the default selection is applied on top of it.
		OverlayTrolley.Instance.Model.ReloadCachedConfig( );
		
		m_PreviewLabel.SetActive( false );
		m_Selected = m_DefaultItem;
		
		// With no items listed, the preview stays blank with empty labels and hidden buy controls.
		if( m_Selected != null )
		{
			OnSelectionChanged( m_Selected );
		}
	}
	
	/// <summary>
	/// Adds a header row even when the named store front is missing. Each item's first reward is
	/// treated as a TrolleyPart, and its first cost decides whether the item is locked.
	/// </summary>
	void DisplayStoreFront( string lName, LocalisationEnum lHeaderName )
	{
		AlertableListItem item			= m_ListDisplay.CreateItemDisplay( m_ItemTemplate ) as AlertableListItem;
		item.InitAsHeader( LocalisationManager.Instance.GetLocalisation( lHeaderName ) );
		
		StoreFront storeFront 			= StoreFrontManager.GetStoreFront( lName );
		
		if( storeFront != null )
		{
			for( int i = 0; i < storeFront.Items.Length; i++ )
			{
				StoreRewardPackage baseItem 		= storeFront.Items[ i ].Rewards[ 0 ];
				TrolleyPart currentStoreItem 	= baseItem as TrolleyPart;
				
				bool locked = false;
				
				// Only an AchievementCostPackage as the first cost can lock an item; coin-cost
				// items are always listed unlocked.
				if( storeFront.Items[ i ].Costs.Length > 0 && storeFront.Items[ i ].Costs[ 0 ] is AchievementCostPackage )
				{
					AchievementCostPackage achievementCost 	= storeFront.Items[ i ].Costs[ 0 ] as AchievementCostPackage;
					
					FAchievementManager.FAchievement achievement = FAchievementManager.Instance.GetAchievement( achievementCost.Achievement );
					
					if( achievement != null )
					{
						float currentProgress = achievement.GetProgress( );
						// Progress of 1.0 or more unlocks the item, while 0.75, for example,
						// leaves it locked.
						locked = currentProgress < 1.0f;
						if( ForceUnlocked )
						{
							locked = false;
						}
						
						if( !locked )
						{
							// An unlocked achievement item is granted through RewardPurchase each
							// time the list is built.
							StoreFrontManager.RewardPurchase( currentStoreItem );
						}
						
						// A locked item whose MetaTag contains "RequiredWorld_" is left out when
						// the world after the first underscore is not enabled. For
						// "RequiredWorld_a", IsWorldEnabled("a") is checked.
						if( locked && 
							storeFront.Items[ i ].MetaTag.Contains( "RequiredWorld_" ) &&
						    !Generator.Instance.WorldConfig.IsWorldEnabled( storeFront.Items[ i ].MetaTag.Split('_')[ 1 ] ) )
						{
							continue;
						}
					}
				}
				
				item 						= m_ListDisplay.CreateItemDisplay( m_ItemTemplate ) as AlertableListItem;
				
				// The final argument is always false for these rows.
				item.Init( LocalisationManager.Instance.GetLocalisation( currentStoreItem.GetNameLocalizationKey( ) ), storeFront.Items[ i ], locked, false );
				
				if( m_DefaultItem == null )
				{
					m_DefaultItem = item;
				}
			}
		}
	}

	/// <summary>
	/// Reloads the cached config and then sets only the slot that matches the part's type, so the
	/// preview shows the stored trolley with just this part swapped in. Rewards[0] is expected to
	/// be a TrolleyPart.
	/// </summary>
	public override void OnSelectionChanged( SelectableListItem lSelected )
	{
		StoreItem currentStoreItem 		= lSelected.Data as StoreItem;
		StoreRewardPackage baseItem 		= currentStoreItem.Rewards[ 0 ];
		TrolleyPart part 				= baseItem as TrolleyPart;
		OverlayTrolley.Instance.Model.ReloadCachedConfig( );

		m_Selected = lSelected;

		bool isUnlocked = false;

		if( part is TrolleyBody )
		{
			OverlayTrolley.Instance.Model.TrolleyConfig.Body = part.ID;
			isUnlocked = TrolleyConfiguration.IsBodyUnlocked( part.ID );
		}
		else if( part is TrolleyWheels )
		{
			OverlayTrolley.Instance.Model.TrolleyConfig.Wheels = part.ID;
			isUnlocked = TrolleyConfiguration.IsWheelUnlocked( part.ID );
		}
		else if( part is TrolleyRear )
		{
			OverlayTrolley.Instance.Model.TrolleyConfig.Rear = part.ID;
			isUnlocked = TrolleyConfiguration.IsRearUnlocked( part.ID );
		}
		else if( part is TrolleyAccessory )
		{
			OverlayTrolley.Instance.Model.TrolleyConfig.Accessory = part.ID;
			isUnlocked = TrolleyConfiguration.IsAccessoryUnlocked( part.ID );
		}
	
		// The preview label is shown whenever the edited config fails IsValidConfig.
		m_PreviewLabel.SetActive( !OverlayTrolley.Instance.Model.TrolleyConfig.IsValidConfig( ) );
		
		// A part whose ID contains "scylla" gets the owned layout even when it is not unlocked,
		// but its labels show the achievement description and progress.
		bool forceUnlock = part.ID.Contains( "scylla" );
		
		if( isUnlocked || forceUnlock )
		{
			m_Overlay.SetActive( true );
			m_BuyButton.SetActive( false );
	        m_PriceLabel.gameObject.SetActive( false );
	        m_NameLabel.gameObject.SetActive( true );
	        
	        if( !isUnlocked && forceUnlock )
	        {
				AchievementCostPackage cost 	= currentStoreItem.Costs[ 0 ] as AchievementCostPackage;
				FAchievementManager.FAchievement achievement = FAchievementManager.Instance.GetAchievement( cost.Achievement );
				
				m_DescriptionLabel.text = LocalisationManager.Instance.GetLocalisation( "achievement_" + achievement.Name + "_desc" );
				// Shows the player's witch tokens over the achievement target; 3 tokens and a
				// target of 10 give "3/10".
				m_NameLabel.text = User.Instance.NumWitchTokens + "/" + achievement.CounterTarget.ToString( );
				m_PreviewLabel.SetActive( false );
			}
			else
			{
		        m_NameLabel.text = LocalisationManager.Instance.GetLocalisation( part.GetNameLocalizationKey( ) ); 
		        m_DescriptionLabel.text = LocalisationManager.Instance.GetLocalisation( part.GetDescriptionLocalizationKey( ) ); 
		    }
		}
		else if( currentStoreItem.Costs[ 0 ] is AchievementCostPackage )
		{
			m_Overlay.SetActive( false );
			m_BuyButton.SetActive( false );
	        m_PriceLabel.gameObject.SetActive( false );
	        m_NameLabel.gameObject.SetActive( false );
	        m_PreviewLabel.SetActive( false );
	        
	        AchievementCostPackage cost 	= currentStoreItem.Costs[ 0 ] as AchievementCostPackage;
			FAchievementManager.FAchievement achievement = FAchievementManager.Instance.GetAchievement( cost.Achievement );
			
			if( !ForceUnlocked && achievement.GetProgress( ) >= 1.0f )
			{
				m_DescriptionLabel.text = LocalisationManager.Instance.GetLocalisation( part.GetDescriptionLocalizationKey( ) ); 
			}
			else
			{
				m_DescriptionLabel.text = LocalisationManager.Instance.GetLocalisation(  "achievement_" + achievement.Name + "_desc" );
			}
		}
		else
		{
			// The remaining case is the coin purchase layout, and here Costs[0] is expected to be
			// a CoinPackage.
			m_Overlay.SetActive( true );
			m_BuyButton.SetActive( true );
	        m_PriceLabel.gameObject.SetActive( true );
	        m_NameLabel.gameObject.SetActive( true );
	        m_NameLabel.text = LocalisationManager.Instance.GetLocalisation( part.GetNameLocalizationKey( ) ); 
	        m_DescriptionLabel.text = LocalisationManager.Instance.GetLocalisation( part.GetDescriptionLocalizationKey( ) ); 
	        m_PriceLabel.text = ( currentStoreItem.Costs[ 0 ] as CoinPackage ).Coins.ToString( );
		}	
	}
	
	/// <summary>
	/// Does nothing when nothing is selected. After a successful purchase it saves the previewed
	/// config and calls OnSelectionChanged again, so the layout switches to owned. If a coin
	/// purchase fails, it offers to buy gold, and other failures show nothing.
	/// </summary>
	public void PurchasePartPressed()
	{
		if( m_Selected != null )
		{
			AudioManager.Instance.PlayCue( AudioCueName.menu_select );
			
			StoreItem storeItem	= m_Selected.Data as StoreItem;
			
			StoreFrontManager.PurchaseItem( storeItem, delegate( bool lResult )
	        {
				if( lResult )
				{
					User.Instance.SaveTrolleyConfig( OverlayTrolley.Instance.Model.TrolleyConfig );
					              
					OnSelectionChanged( m_Selected );
					UpdateGold( );
				}
				else if( storeItem.Costs[ 0 ] is CoinPackage )
				{
					MessagePopup.ShowYesNoMessage( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.menu_store_cannot_afford_title ), 
			 		                               LocalisationManager.Instance.GetLocalisation( LocalisationEnum.menu_store_cannot_afford_text ),
			 		                               LocalisationManager.Instance.GetLocalisation( LocalisationEnum.menu_store_buy_button_yes ), 
			 		                               LocalisationManager.Instance.GetLocalisation( LocalisationEnum.menu_store_buy_button_no ), 
			                                       delegate( bool lConfirm )
			 	                                       {
					 	                                   if( lConfirm )
						 	                               {
						 		                               BuyGoldPressed();
						 	                               }
			                                               } );
				}
	        } );
		}
	}
	
	/// <summary>
	/// Forwards drag deltas to the preview trolley and skips them if the trolley is gone.
	/// </summary>
	void OnDrag( GameObject lObject, Vector2 lDragVector )
	{
		if( OverlayTrolley.Instance != null )
		{
			OverlayTrolley.Instance.RotateFromDrag( lDragVector );
		}
	}
	
	void OnDragEnd( GameObject lObject )
	{
		if( OverlayTrolley.Instance != null )
		{
			OverlayTrolley.Instance.DragStopped( );
		}
	}
	
	protected override void OnBackPressed( )
	{
	    // The selection is cleared before the base back handling runs.
	    m_Selected = null;
	    base.OnBackPressed( );
	}
}
