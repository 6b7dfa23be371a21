/*
 * Runs the game session as a singleton that is kept across scene loads. At wake it applies
 * frame-rate and quality settings. Once the purchase manager exists, it hooks connectivity events
 * so store and reward data are refreshed when the connection comes up or goes down. The run
 * methods switch the PlayerController and Generator singletons, the time scale and screen sleep on
 * or off. EndRun records metrics and per-user totals, and every return-to-menu or shop method
 * calls it before changing panels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvneDor.Store.Core;

/// <summary>
/// The system-language switch in CurrentLocale assigns only da, de, en, es, fi, fr, nb, pt, ru, sv
/// and tr from these values.
/// </summary>
public enum LanguageEnum
{
    cs,
	de,
	da,
    es,
	fi,
    fr,
    it,
    nl,
    nb,
	pl,
    pt,
	ru,
	sv,
    tr,
    _ar,
    _ko,
    _zh_TW,
	_zh_CN,
	_ja,
    en
}

public class GameController : SingletonMonoBehaviour<GameController>
{
	private static bool m_LanguageDetected = false;
	private static LanguageEnum m_Locale = LanguageEnum.en;
    public static LanguageEnum CurrentLocale
	{
		get
		{
			// Until detection is flagged, each read starts again from en and maps
			// Application.systemLanguage. Languages with no case, and the Dutch, Estonian and
			// Faroese cases, leave en in place.
			if(!m_LanguageDetected)
			{
				// default to english unless detected otherwise
				m_Locale = LanguageEnum.en;

                switch (Application.systemLanguage)
				{
					// LanguageDutch:
					case SystemLanguage.Dutch:
						break;
					// LanguageEstonian:
					case SystemLanguage.Estonian:
						break;
					// LanguageFaroese:
					case SystemLanguage.Faroese:
						break;
						// LanguageDanish:
						case SystemLanguage.Danish:
							m_Locale = LanguageEnum.da;
							break;
						// LanguageGerman:
						case SystemLanguage.German:
							m_Locale = LanguageEnum.de;
							break;
						// LanguageEnglish:
						case SystemLanguage.English:
							m_Locale = LanguageEnum.en;
							break;
						// LanguageSpanish:
						case SystemLanguage.Spanish:
							m_Locale = LanguageEnum.es;
							break;
						// LanguageFinnish:
						case SystemLanguage.Finnish:
							m_Locale = LanguageEnum.fi;
							break;
						// LanguageFrench:
						case SystemLanguage.French:
							m_Locale = LanguageEnum.fr;
							break;
						// LanguageNorwegian:
						case SystemLanguage.Norwegian:
							m_Locale = LanguageEnum.nb;
							break;
						// LanguagePortuguese:
						case SystemLanguage.Portuguese:
							m_Locale = LanguageEnum.pt;
							break;
						// LanguageRussian:
						case SystemLanguage.Russian:
							m_Locale = LanguageEnum.ru;
							break;
						// LanguageSwedish:
						case SystemLanguage.Swedish:
							m_Locale = LanguageEnum.sv;
							break;
						// LanguageTurkish:
						case SystemLanguage.Turkish:
							m_Locale = LanguageEnum.tr;
							break;
				}
			}
			return m_Locale;
		}
	}

    /// <summary>
    /// Applied to the engine in Awake, and again each time the TargetFrameRate setter runs, so a
    /// change takes effect at once.
    /// </summary>
    [SerializeField] int m_TargetFrameRate;

    [SerializeField] TextAsset m_PrecachedWaterfallData;

    private EvneDor.AuthenticatedSelnoRelter m_SelnoRelter;
    public EvneDor.AuthenticatedSelnoRelter SelnoRelter
    {
        get { return m_SelnoRelter; }
    }

    public int TargetFrameRate
    {
        get
        {
            return m_TargetFrameRate;
        } 

        set
        {
            m_TargetFrameRate = value;
            Application.targetFrameRate = m_TargetFrameRate;
        }
    }
	
    public override void Awake()
    {
        base.Awake();
		
        // Startup puts time back to normal speed and picks quality level index 2 from the
        // project's quality list.
        Application.targetFrameRate = m_TargetFrameRate;
        Time.timeScale = 1;
		QualitySettings.SetQualityLevel (2);
		
        // m_Transform is cached by base.Awake, so this line must come after it. It needs a parent
        // object, which it keeps alive across scene loads together with this object.
        DontDestroyOnLoad(m_Transform.parent.gameObject);
	}

    public bool HasInternet
    {
        get
        {
            // Reports false instead of throwing when no primary monitor exists.
            return ConnectivityMonitor.Primary == null ? false : ConnectivityMonitor.Primary.CurrentlyOnline;
        }
    }

    private ConnectivityMonitor.IndicatorController m_OfflineIndicatorController;
	
	void OnApplicationPause(bool lPaused)
	{
			// A connectivity check is forced only on resume (lPaused false), and its result is
			// only logged.
			if (!lPaused)
					ConnectivityMonitor.Instance.CheckForInternetConnectionInstantly((result) => { Debug.Log("Forcing connection check update on resume, result: " + result); });
	}

    void Start()
    {
        StartCoroutine(_DelayedInit());
    }

    IEnumerator _DelayedInit()
    {
        // Polls once per frame until the purchase singleton exists, because the connection
        // handlers below call into it. If it never appears, the rest of the setup never runs.
        while (InAppPurchaseManager.Instance == null)
        {
           yield return null;
        }
        
        WaterfallManager.LoadCached();

        Network.NetworkInitialiser.InitialiseNetwork();

        // The explicit cast throws InvalidCastException if the primary monitor holds a SelnoRelter
        // of another type.
        m_SelnoRelter = (EvneDor.AuthenticatedSelnoRelter)ConnectivityMonitor.Primary.SelnoRelter;

        ConnectivityMonitor.Primary.OnConnectionUp += _OnConnectionFound;
        ConnectivityMonitor.Primary.OnConnectionDown += _OnConnectionLost;

        m_OfflineIndicatorController = new ConnectivityMonitor.IndicatorController(ConnectivityMonitor.Primary);
        m_OfflineIndicatorController.OnDisplayStatusChange += _OnConnectivityStatusDisplayChange;
    }

    void _OnConnectionFound(EvneDor.BasicSelnoRelter lSelnoRelter)
    {
        Debug.Log("CONNECTION: Found, calling cached store data.");

        // The fetch is asynchronous. In the callback, the purchase manager, the store fronts and
        // the reward manager are prepared in that order from the same StoreFronts list.
        StoreDataCacheManager.GetCachedStoreData(lSelnoRelter, lResponse =>
        {
            Debug.Log("GetCachedStoreData returned, preparing store fronts and purchase managers.");
            InAppPurchaseManager.Instance.Prepare(lResponse.StoreFronts);
            StoreFrontManager.SetStoreFrontData(lResponse.StoreFronts);
            InAppPurchaseRewardManager.Instance.Prepare(lResponse.StoreFronts);
            // Removing the handler before adding it keeps a single OnItemPurchased subscription,
            // however often the connection comes back.
            InAppPurchaseRewardManager.Instance.RewardRedemptpionHandler -= StoreFrontManager.OnItemPurchased;
            InAppPurchaseRewardManager.Instance.RewardRedemptpionHandler += StoreFrontManager.OnItemPurchased;
        });

        // These two lines run at once, without waiting for the store-data callback above.
        WaterfallManager.PreCachedData = m_PrecachedWaterfallData;
        WaterfallManager.GetWaterfallRewards();
    }

    void _OnConnectionLost(EvneDor.BasicSelnoRelter lSelnoRelter)
    {
        // The offline path passes null for the SelnoRelter and prepares only the purchase manager
        // and the store fronts. Rewards are left untouched.
        StoreDataCacheManager.GetCachedStoreData(null, lResponse =>
        {
            InAppPurchaseManager.Instance.Prepare(lResponse.StoreFronts);
            StoreFrontManager.SetStoreFrontData(lResponse.StoreFronts);
        });
    }

    public void StartRun()
    {
        Time.timeScale = 1;

        PlayerController.Instance.enabled = true;
        // Unlike Resume, StartRun resets the player and restarts the generator with the player's
        // environment controller.
        PlayerController.Instance.ResetPlayer();

        Generator.Instance.enabled = true;
        Generator.Instance.StartGenerator(PlayerController.Instance.environmentController);
		
		// Make sure the iphone doesn't lock or sleep
		Screen.sleepTimeout = NeverSleep;
    }
	
	public void Resume()
	{
		// Restores only time and the two components, so the run carries on from where PauseRun
		// froze it.
		Time.timeScale = 1;
		PlayerController.Instance.enabled = true;
		Generator.Instance.enabled = true;
	}
	
	public void EndRun()
	{
		// Re-enable the iPhone automatic lock/sleep
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		// Keeps time from staying at 0 when a run ends while paused.
		Time.timeScale = 1;
		
		PlayerController.Instance.enabled = false;
		Generator.Instance.enabled = false;
		Generator.Instance.StopGenerator();

		TrolleyConfiguration lConfig = User.Instance.LoadTrolleyConfig ();
        

		// The distance is floored for the event value, so 1234.9 is sent as 1234. SetRunDistance
		// below stores the same floored value.
		MetricsManager.LogGoogleEvent("Run_Complete","Complete",1);
		MetricsManager.LogGoogleEvent("Run_Coins","Coins", PlayerController.Instance.gold);
		MetricsManager.LogGoogleEvent("Run_Distance","Distance", Mathf.FloorToInt(PlayerController.Instance.distance));

        MetricsManager.LogEventWithParameters("Runs",
			new Dictionary<string,string>()
		{
			{"Distance",PlayerController.Instance.distanceAsDisplayString},
			{"Coins",PlayerController.Instance.gold.ToString()},
			{"PowerupDistance",PlayerController.Instance.PowerupDistance.ToString()},
			{"ActivePowerupsUsed",PlayerController.Instance.ActivePowerupsUsed.ToString()},
			{"PassivePowerupsUsed",PlayerController.Instance.PassivePowerupsUsed.ToString()},
			{"EndReason",PlayerController.Instance.ReasonForRunEnd},
			{"World",Generator.Instance.CurrentWorld.ToString()},
			{"Character", User.Instance.LoadCurrentCharacter().Character}
		});

		// Run totals are saved before the achievement check so that the check includes this run.
		User.Instance.SetRunDistance(Mathf.FloorToInt(PlayerController.Instance.distance));
		User.Instance.SetRunGold(PlayerController.Instance.gold);
		User.Instance.AddRunTime(PlayerController.Instance.PlayTime);

		// Make sure that current milestones are take into accoun (like fifty thousand meters).
		FAchievementManager.Instance.CheckForNewCompletion();


		AudioManager.Instance.CutAllCues();
	}
	
	public void ReturnToMainMenu()
	{
		// Each return method ends the run first, so play stops and stats are recorded before any
		// panel changes.
		EndRun();
		UIController.Instance.DisplayPanel("MainMenu", true);
	}

	public void ReturnToTrolleyShop()
	{
		EndRun();
		// Needs a panel registered as "Shop" that carries a CombinedShop component. The store
		// override is set before the object is activated, and the return menu after it.
		UIPanel combinedShopPanel			= UIController.Instance.GetPanel("Shop");
		CombinedShop combinedShopController = combinedShopPanel.GetComponent<CombinedShop>();
		combinedShopController.OverrideDefaultStore(CombinedShop.StoreOverride.Trolley);

		combinedShopController.gameObject.SetActive(true);
		combinedShopController.OverrideReturnMenu("MainMenu");
	}

	public void ReturnToUpgradesShop()
	{
		EndRun();
		UIPanel combinedShopPanel			= UIController.Instance.GetPanel("Shop");
		CombinedShop combinedShopController = combinedShopPanel.GetComponent<CombinedShop>();
		combinedShopController.OverrideDefaultStore(CombinedShop.StoreOverride.Upgrade);
		
		combinedShopController.gameObject.SetActive(true);
		combinedShopController.OverrideReturnMenu("MainMenu");
	}
	
	public void PauseRun()
	{
		// timeScale 0 freezes scaled-time work such as flying coins; Resume turns the player and
		// generator back on.
		Time.timeScale = 0;
		PlayerController.Instance.enabled = false;
		Generator.Instance.enabled = false;
	}

    public void _OnConnectivityStatusDisplayChange(bool lShowOfflineIndicator)
    {
    }

    // Remember to re-enable the system setting for sleep after the game
    // has finished or is aborted (eg the user gets a phone call).
    private const int NeverSleep = -1;
}
