/*
 * Loads a prioritised advert configuration, builds ad sectors from it and exposes them to the
 * game. Awake starts a coroutine that waits for the connectivity monitor. GetOrLoadPriorityList
 * then fetches the priority list from the server, or falls back to the locally cached copy or a
 * bundled text asset. HandlePrioritySetting applies the flags to WebViewCrashDetector, caches the
 * response, creates each named provider once through initProvider and wraps them in FFAdSector
 * objects keyed by sector name. Callers use isSectorAvailable and triggerSector, which map the
 * AdSector enum to those names.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MiderelAdverts;
using EvneDor.AdPriority;

public class FFAdverts : SingletonMonoBehaviour<FFAdverts>
{
    // Interface
    public enum AdDisplayResult
    {
        /// <summary>
        /// Outcome values passed to showAd callbacks; NotReady means nothing could be shown.
        /// </summary>
        Complete, Skipped, Failed, NotReady, Unknown
    }

    // Impl
    private const string LOCAL_CACHE_KEY = "CachedAdvertPriorityList";
    private const string WHITE_LIST_TAG = "WHITE_LIST";
    private const string CRASH_TEST_PREFIX = "GOOGLE_CRASH_TEST_";

    /// <summary>
    /// Static, so the last parsed flag list is shared by every FFAdverts instance.
    /// </summary>
    private static string[] FLAGS_FROM_SERVER;

    private EvneDor.AuthenticatedSelnoRelter _selnorel;
    [SerializeField] private TextAsset m_PreCachedPriorityList;

    private Dictionary<string, FFAdSector> _adSectors;
    private List<IAdProvider> _adPlugins;
    private bool _defaultWhiteListResponse;

    public override void Awake()
    {
        base.Awake();

        _adPlugins = new List<IAdProvider>();

        // Network setup is deferred to a coroutine so Awake returns without waiting for
        // ConnectivityMonitor.
        StartCoroutine(_DelayNetworkInit());
    }

    IEnumerator _DelayNetworkInit()
    {
	    // Polls once per frame until ConnectivityMonitor.Primary exists; only then is the request
	    // client taken from GameController and the list loaded.
	    while(ConnectivityMonitor.Primary == null)
	    {
		    yield return null;
	    }

	    _selnorel = GameController.Instance.SelnoRelter;

	    GetOrLoadPriorityList();
    }

    public void GetOrLoadPriorityList()
    {
        Debug.LogWarning("[FNC] GetOrLoadPriorityList() called for FFAdverts");

        // With no connection the server is never contacted and the cached list is used straight
        // away.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Fetched again here because this public method can run before the coroutine has set
            // it.
            if (_selnorel == null)
            {
                _selnorel = GameController.Instance.SelnoRelter;
            }

            AdPriority.GetAdPriority requestParams = GeneratePriorityRequest();
            requestParams.selnorelRequestCompleteCallback = delegate (EvneDor.SelnoRelRequest request)
            {
                // A request error, or a completed request with no response, falls back to the
                // cached list, so sectors are still built when the server can't be used.
                if (request.selnorelError != null)
                {
                    LoadCachedPriorityList();
                }
                else if (request.selnorelResponse != null)
                {
                    // If the response is not a GetAdPriorityResponse the cast yields null and
                    // HandlePrioritySetting does nothing.
                    AdPriority.GetAdPriorityResponse response = request.selnorelResponse as AdPriority.GetAdPriorityResponse;
                    HandlePrioritySetting(response);
                }
                else
                {
                    LoadCachedPriorityList();
                }
            };

            _selnorel.Send(requestParams);
        }
        else
        {
            LoadCachedPriorityList();
        }
    }

    private void LoadCachedPriorityList()
    {
        string lAdLevelData = string.Empty;

        // Grab the local cached advert list, and parse that
        if(!SingletonMonoBehaviour<User>.Instance.GetSetting(LOCAL_CACHE_KEY, out lAdLevelData) && m_PreCachedPriorityList != null)
        {
            lAdLevelData = m_PreCachedPriorityList.text;
        }

        AdPriority.GetAdPriorityResponse priority = new AdPriority.GetAdPriorityResponse();
        priority.Deserialise(MiniJSON.Json.Deserialize(lAdLevelData) as Dictionary<string, object>);

        if (priority != null)
        {
            HandlePrioritySetting(priority);
        }
    }

    private void HandlePrioritySetting(AdPriority.GetAdPriorityResponse priorityResponse)
    {
        if(priorityResponse != null)
        {
            // AdFlags is one comma-separated string; each entry is checked against both prefixes
            // independently.
            FLAGS_FROM_SERVER = priorityResponse.AdFlags.Split(',');

            for(int lIx = 0; lIx < FLAGS_FROM_SERVER.Length; ++lIx)
            {
                if (FLAGS_FROM_SERVER[lIx].StartsWith(WHITE_LIST_TAG))
                {
                    // The whole flag is passed on lowercased, so "WHITE_LIST_X" arrives as
                    // "white_list_x".
                    SingletonMonoBehaviour<WebViewCrashDetector>.Instance.setWhitelist(FLAGS_FROM_SERVER[lIx].ToLower());
                }

                if(FLAGS_FROM_SERVER[lIx].StartsWith(CRASH_TEST_PREFIX))
                {
                    int lCrashIndex = -1;
                    // Strips the prefix and parses the rest: "GOOGLE_CRASH_TEST_3" gives 3, while
                    // "GOOGLE_CRASH_TEST_X" fails to parse and gives -1.
                    if(!int.TryParse(FLAGS_FROM_SERVER[lIx].Replace(CRASH_TEST_PREFIX, string.Empty), out lCrashIndex))
                    {
                        lCrashIndex = -1;
                    }

                    SingletonMonoBehaviour<WebViewCrashDetector>.Instance.setServerTriggerIndex(lCrashIndex);
                }
            }

            // The applied response is saved under the cache key, which is what
            // LoadCachedPriorityList reads the next time the server can't be reached.
            SingletonMonoBehaviour<User>.Instance.SetSetting(LOCAL_CACHE_KEY,priorityResponse.Serialise());

            //Create each of the advert sectors, and store them in a dictionary
            if(_adSectors == null)
            {
                _adSectors = new Dictionary<string, FFAdSector>(priorityResponse.Sectors.Length);
            }

            // Sectors are rebuilt from scratch on every call, but _adPlugins is not cleared, so
            // providers created earlier stay and are reused.
            _adSectors.Clear();
            for (int lIx = 0; lIx < priorityResponse.Sectors.Length; ++lIx)
            {
                //Skip a standard sector
                if(priorityResponse.Sectors[lIx].Name.Equals("GeneralVideo") || priorityResponse.Sectors[lIx].Name.Equals("GeneralInterstitial"))
                {
                    continue;
                }

                if(priorityResponse.Sectors[lIx]._providers.Length == 0)
                {
                    continue;
                }

                // Let us instantiate all providers in this sector
                initProviders( priorityResponse.Sectors[lIx]._providers );

                // This checks the shared plugin list, not this sector's providers: a sector whose
                // providers were all skipped is still created if an earlier sector created any
                // plugin.
                if (_adPlugins == null || _adPlugins.Count == 0) 
                {
                    continue;
                }
                
                // Now just instantiate related advert sector for this bundle
                FFAdSector.AdType lType = priorityResponse.Sectors[lIx].Name.Contains( "Interstitial" ) ? FFAdSector.AdType.INTERSTITIAL : FFAdSector.AdType.REWARDED_VIDEO;
                // Each sector receives its own provider names together with the full shared plugin
                // list; Dictionary.Add throws if two sectors in the response share a name.
                _adSectors.Add( priorityResponse.Sectors[lIx].Name, new FFAdSector( priorityResponse.Sectors[lIx].Name, lType, priorityResponse.Sectors[lIx]._providers, _adPlugins ) );

                string testString = string.Empty;
                for(int lJx = 0; lJx < priorityResponse.Sectors[lIx]._providers.Length; ++lJx)
                {
                    testString += (priorityResponse.Sectors[lIx]._providers[lJx] + ", ");
                }

                Debug.Log("Created sector for: " + priorityResponse.Sectors[lIx].Name + " with providers: \n" + testString + "\nActive plugin count: " + _adPlugins.Count);
            }
        }
    }

    private void initProviders( string[] providers )
    {
        if (_adPlugins == null) 
        {
            _adPlugins = new List<IAdProvider>(providers.Length);    
        }

        // Loop over the advert bundle and activate each provider
        for( int lIx = 0; lIx < providers.Length; ++lIx )
        {
            initProvider( providers[ lIx ] );
        }          
    }

    private void initProvider( string provider ) 
    {
        // Providers that WebViewCrashDetector does not whitelist are skipped and never created.
        if (!SingletonMonoBehaviour<WebViewCrashDetector>.Instance.isWhitelisted (provider)) 
        {
            return;
        }

        // Instantiate the selected provider if it hasn't already been done
        if( _adPlugins != null ) 
        {
            for( int lJx = 0; lJx < _adPlugins.Count; ++lJx )
            {
                // The comparison ignores case against getName, so "ADMOB" matches the existing
                // "AdMob" provider and nothing is created twice.
                if( provider.ToLower().Equals( _adPlugins[ lJx ].getName().ToLower() ) )
                {
                    // Provider already exists
                    return;
                }
            }

            IAdProvider lProv = null;
            
            // Check which provider we want to create, make sure that and build constants are updated to reflect this change
            if( provider.ToLower().Equals( "admob" ) )
            {
                lProv = FFAdMob.GetOrCreateGameObject(BuildConfig.GetData("AdMobID"), m_Transform);
            }
            else if( provider.ToLower().Equals( "adcolony" ) )
            {
                lProv = FFAdColony.GetOrCreateGameObject(BuildConfig.GetData("Version"), BuildConfig.GetData("AdColonyKey"), BuildConfig.GetData("AdColonyZone"), m_Transform);
            }
            else if( provider.ToLower().Equals( "applovin" ) )
            {
                lProv = FFAppLovin.GetOrCreateGameObject(BuildConfig.GetData("AppLovinId"), m_Transform);
            }
            else if( provider.ToLower().Equals( "chartboost" ) )
            {
                lProv = FFChartBoost.GetOrCreateGameObject(BuildConfig.GetData("ChartboostID"), BuildConfig.GetData("ChartboostSignature"), m_Transform);
            }
            else if( provider.ToLower().Equals( "flurry" ) )
            {
                lProv = FFFlurryAds.GetOrCreateGameObject(BuildConfig.GetData("FlurryKey"), BuildConfig.GetData("FlurryInterstitialSpace"), BuildConfig.GetData("FlurryVideoSpace"), m_Transform);
            }
            else if( provider.ToLower().Equals( "inmobi" ) )
            {
		        // InMobi is only created while a connection exists; otherwise it is skipped now
		        // and can be created on a later reload.
		        if( Application.internetReachability != NetworkReachability.NotReachable )
		        {
                    lProv = FFInMobi.GetOrCreateGameObject(BuildConfig.GetData("InMobiID"), BuildConfig.GetData("InMobiVideoID"), m_Transform);
		        }
            }
            else if( provider.ToLower().Equals( "tapjoy" ) )
            {
                lProv = FFTapJoy.GetOrCreateGameObject(BuildConfig.GetData("TapjoyID"), BuildConfig.GetData("TapjoySecret"), BuildConfig.GetData("TapjoyRewardedCurrency"), m_Transform);
            }
            else if( provider.ToLower().Equals( "unityads" ) )
            {
                lProv = FFUnityAds.GetOrCreateGameObject(BuildConfig.GetData("UnityAdsID"), BuildConfig.GetData("UnityAdsZone"), m_Transform);
            }
            else if( provider.ToLower().Equals( "vungle" ) )
            {
                lProv = FFVungle.GetOrCreateGameObject(BuildConfig.GetData("VungleKey"), m_Transform);
            }
            
            if( lProv != null )
            {
                // Store reference
                _adPlugins.Add( lProv );
            }
        }
    }

    private AdPriority.GetAdPriority GeneratePriorityRequest()
    {
        AdPriority.GetAdPriority requestParams = new AdPriority.GetAdPriority( "GooglePlay");
        return requestParams;
    }

    public bool isSectorAvailable( AdSector sector )
    {
        // A connection and a built sector are both required; findSector runs twice, once to test
        // and once to use.
        if( ( Application.internetReachability != NetworkReachability.NotReachable )
            &&
            ( findSector( sector ) != null ) )
        {
            return findSector( sector ).isReady();
        }

        return false;
    }

    private FFAdSector findSector( AdSector sector )
    {
        string lSectorName = null;
        // Maps each enum value to a sector name from the server; a value with no case leaves the
        // name null, and the method returns null.
        switch( sector )
        {
        case AdSector.INTERSTITIAL:
            lSectorName = "NewInterstitials";

            break;

        case AdSector.COIN_OFFER:
            lSectorName = "CoinOffer";

            break;

        case AdSector.OFFERWALL:
            lSectorName = "OfferWall";

            break;

        case AdSector.SAVE_ME:
            lSectorName = "SaveMe";

            break;

        case AdSector.START_BOOST:
            lSectorName = "StartBoost";

            break;

        case AdSector.WATERFALL:
            lSectorName = "Waterfall";

            break;
        }

        // The default dictionary comparer is case-sensitive, so the server's sector names must
        // match these strings exactly.
        if( !string.IsNullOrEmpty( lSectorName ) && 
            _adSectors != null && 
            _adSectors.ContainsKey( lSectorName ) )
        {
            return _adSectors[ lSectorName ];
        }

        return null;
    }

    public void triggerSector( AdSector sector, Action<AdDisplayResult> callback )
    {
        FFAdSector lSector = findSector( sector );
        if( lSector != null && lSector.isReady() )
        {
            // For sectors other than INTERSTITIAL and WATERFALL, the crash detector flag is set
            // before showing, and its check begins only after the caller's callback has run.
            if (sector != AdSector.INTERSTITIAL && sector != AdSector.WATERFALL)
                SingletonMonoBehaviour<WebViewCrashDetector>.Instance.setCheckFlag();
            
            lSector.showAd( delegate( AdDisplayResult result )
            {
                if( callback != null )
                {
                    callback( result );
                }

                if (sector != AdSector.INTERSTITIAL && sector != AdSector.WATERFALL)
                    SingletonMonoBehaviour<WebViewCrashDetector>.Instance.beginCheck ();
            } );
        }
        else if( callback != null )
        {
            // A missing or unready sector reports Failed, unlike the providers' NotReady.
            callback( AdDisplayResult.Failed );
        }
    }

    public void SelsaVanUpdate()
    {
        // Entry indices start at m_Offset, which stays 0 in this class, so provider i gets index
        // i.
        for(int i = 0; i < _adPlugins.Count; i++)
        {
            SetSelsaVanFunction(_adPlugins[i], m_Offset + i);
        }
    }

    private int m_Offset = 0;
    private void SetSelsaVanFunction(IAdProvider lProvider, int lIndex)
    {
        // The provider is briefly enabled so that isAvailable reports real SDK readiness even
        // while it is switched off, and then its previous state is restored; a label reads like
        // "AdMob(off): (Int: 1), (Vid: 0), (Wall: 0)".
        bool lState = lProvider.isEnabled();
        lProvider.setEnabled(true);
        string lName = lProvider.getName() + ((lState) ? "(on): " : "(off): ");
        lName += lProvider.isAvailable(FFAdSector.AdType.INTERSTITIAL) ? "(Int: 1), " : "(Int: 0), ";
        lName += lProvider.isAvailable(FFAdSector.AdType.REWARDED_VIDEO) ? "(Vid: 1), " : "(Vid: 0), ";
        lName += lProvider.isAvailable(FFAdSector.AdType.OFFERWALL) ? "(Wall: 1)" : "(Wall: 0)";
        lProvider.setEnabled(lState);

        // The entry's action flips the provider's enabled state and rebuilds every entry so the
        // labels show the new state.
        SelsaVan.AddFunction(lIndex, lName, delegate()
        {
            lProvider.setEnabled(!lProvider.isEnabled());
            SingletonMonoBehaviour<FFAdverts>.Instance.SelsaVanUpdate();
        });
    }
	
	private void ReleaseLog(string lLog)
	{
		// This method has no Conditional attribute, so calls to it stay in every build.
		SelsaVan.Log(string.Format("[Advert]{0}", lLog), false);
	}
	
	/// <summary>
	/// Because of Conditional, calls to this method and the two below are removed at compile time
	/// unless DEBUG_ADVERTS is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_ADVERTS")]
	private void DebugLog(string lLog)
	{
		SelsaVan.Log(string.Format("[Advert]{0}", lLog), false);
	}
	
	[System.Diagnostics.Conditional("DEBUG_ADVERTS")]
	private void DebugLogWarning(string lLog)
	{
		SelsaVan.LogWarning(string.Format("[Advert]{0}", lLog), false);
	}
	
	[System.Diagnostics.Conditional("DEBUG_ADVERTS")]
	private void DebugLogError(string lLog)
	{
		SelsaVan.LogError(string.Format("[Advert]{0}", lLog), false);
	}
}
