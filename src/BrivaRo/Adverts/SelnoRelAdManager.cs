using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EvneDor;
using EvneDor.AdPriority;
using EvneDor.MiniJSON;

namespace BrivaRo.Adverts
{
	/// <summary>
	/// Selnorel ad manager. Runs on a gameobject named "SelnoRelAdManager"
	/// To have the sector controller being able to control the instantiation of actual advert objects
	/// each framework SDK should run a single instance scripts when the OnPluginCreated delegate is fired.
	/// This will run one script for each framework in the SDK stack and allow SectorController to control
	/// them for each sector given by own server.
	/// </summary>
	public class SelnoRelAdManager : MonoBehaviour, IAdManager
	{
		/// <summary>
		/// Resources path with no extension. It is read only when no cached plan is stored in user
		/// settings.
		/// </summary>
		private const string PRECACHE_FILE = "PreCache/Unity5/PreCachedAdverts";

		/// <summary>
		/// VERY VERBOSE, added to try and track additional issues with critical crashes
		/// </summary>
		public enum LoggingMode
		{
			Silent = 0,
			Verbose = 1,
		}

		public enum VersionComparison
		{
			Lesser = 0,
			Equal = 1,
			Greater = 2,
		}

		/// <summary>
		/// Allows external scripts to run before the advert object is processed.
		/// </summary>
		public delegate void PrePresentSectorDelegate(FFAdSector lSector);

		/// <summary>
		/// Event that is called before any ad is presented to user. You may use this to know precisely when ads are going to show, or pause things that may cause issues.
		/// </summary>
		public static event PrePresentSectorDelegate OnPresentSector;

		/// <summary>
		/// Allows external scripts to process the flags supplied by the server.
		/// </summary>
		public delegate void ProcessServerFlagsDelegate(string[] lServerFlags);
		public static event ProcessServerFlagsDelegate OnProcessServerFlags;


		/// <summary>
		/// Meta data validation delegate, used to supply a method that may asses meta data before use, any failed calls will mean that the meta data in question is omitted.
		/// </summary>
		public delegate bool MetaDataValidationDelegate(string lSectorName, AdPriority.AdSectorMetaData lMetaData);

		/// <summary>
		/// External validation method to be used to asses meta data before being used.
		/// </summary>
		public static MetaDataValidationDelegate CustomMetaDataValidationMethod
		{
			get{ return m_CustomMetaDataValidationMethod; } 
			set{ m_CustomMetaDataValidationMethod = value; }
		}

		/// <summary>
		/// Shared by the static log helpers. When it is Silent, every DebugLog, DebugLogWarning and
		/// DebugLogError call writes nothing, errors included.
		/// </summary>
		private static LoggingMode m_LogMode;

		/// <summary>
		/// Maps a provider name to its tier. It is rebuilt on every priority response. Providers
		/// with a tier above m_TierSetting are not started.
		/// </summary>
		private static Dictionary<string, int> m_ProviderTiers;

		private static BasicSelnoRelter m_SelnoRel;

		/// <summary>
		/// Used for evaluating sector validity
		/// Must be retrieved from an external source, as we are trying to assert if the verions of the client is valid for the sector
		/// </summary>
		private static string m_AppVersion;
		public static SelnoRelAdManager Instance{ get; private set; }

		private static string[] FLAGS_FROM_SERVER;

		private const string LOCAL_CACHE_KEY = "CachedAdvertPriorityList";
		private const string LOCAL_VERSION = "CachedAdvertPriorityListVersion";

		private const string COOL_DOWN_PREFIX = "FuzzyAds_Cooldown_";
		private const string IMPRESSION_COUNT_PREFIX = "FuzzyAds_Impressions_";

		private const string LAST_INIT_DAY_KEY = "FuzzyAds_LastInit";
		private const string FIRST_BOOT_TICK_KEY = "FuzzAds_FirstInit";


		/// <summary>
		/// OnPluginCreated
		/// </summary>
		public static Action<IAdProvider> OnPluginCreated;
		private static MetaDataValidationDelegate m_CustomMetaDataValidationMethod;
		/// <summary>
		/// Set by showAd so that the next resume, when the game returns from a full-screen advert,
		/// does not request the plan again.
		/// </summary>
		private static bool m_IgnoreNextResume;

		/// <summary>
		/// Holds the wrapped callback of the advert that is being shown. It is non-null only from
		/// showAd until the advert reports back or the resume fallback fires.
		/// </summary>
		private static Action<AdvertDisplayResult> m_ActiveCallback;

		[SerializeField]
		private TextAsset m_PreCachedPriorityList;

		private Dictionary<string, FFAdSector> m_Sectors;
		private List<string> m_ProviderWhiteList;
		private List<IAdProvider> m_Providers;
		private Transform m_Transform;

		/// <summary>
		/// Tier ceiling for this client. Init only accepts values of 1 or more. For example, with a
		/// setting of 2, a provider of tier 3 is skipped and one of tier 2 is started.
		/// </summary>
		private static int m_TierSetting = 1;

		private const string CRASH_TEST_WHITE_LIST_TAG = "CRASH_TEST_WHITELIST";
		private const string CRASH_TEST_PREFIX = "CRASH_TEST_INDEX_";

		private static string m_DeviceModel;

		/// <summary>
		/// Creates an instance of SelnoRelAdManagerInstance on a Gameobject named "SelnoRelAdManager"
		/// </summary>
		/// <returns>The instance.</returns>
		public static SelnoRelAdManager CreateInstance(LoggingMode lLogMode)
		{
			// Later calls return the existing instance and keep the first log mode.
			if (Instance == null) {
				m_LogMode = lLogMode;
				DebugLog ("Creating SelnoRelAdManager Instance with log mode set to: " + lLogMode);

				// An instance placed in the scene is reused. m_Transform is only assigned on the
				// branch that creates a new object.
				Instance = FindObjectOfType<SelnoRelAdManager> ();
				if (Instance == null) {
					GameObject lGameObject = new GameObject ("SelnoRelAdManager");
					Instance = lGameObject.AddComponent<SelnoRelAdManager> ();
					Instance.m_Transform = Instance.GetComponent<Transform> ();
				}
				DontDestroyOnLoad (Instance.gameObject);
			} else {
				DebugLog ("SelnoRelAdManager Instance already exists.");
			}
			return Instance;
		}

		/// <summary>
		/// Initializes instance of SelnoRelAdManager, will halt and log error if SelnoRelter is null. 
		/// </summary>
		///  <param name="lAppVersion">Variable taken from UnityEngine.Application.version. Allows for the config to specify what build version to support based on the client being.updated on Google Play Store . Null values break stuff.</param>
		public void Init(BasicSelnoRelter lSelnoRelter, string lAppVersion,
		                 int lTierSetting)
		{
			// Checked before any state is stored, so an invalid tier leaves the previous settings
			// in place.
			if (lTierSetting < 1) {
				throw new ArgumentOutOfRangeException ("Invalid tier setting, must be non-zero possitive integer.");
			}
			DebugLog ("SelnoRelAdManager.Init() called with app version: " + lAppVersion + " and tier setting: " + lTierSetting);
			m_AppVersion = lAppVersion;
			m_TierSetting = lTierSetting;
			m_SelnoRel = lSelnoRelter;
			if (m_SelnoRel != null) {
				DebugLog ("Initialising SelnoRelAdManager.");
				// Requests the plan from the server, or falls back to the cache when offline or on
				// error.
				GetOrLoadPriorityList ();
			} else {
				DebugLogError ("Unable to initialize SelnoRelAdManager without a valid SelnoRelter provided.");
			}
		}

		/// <summary>
		/// Starts every provider listed by the sector that passes the tier check. Providers already
		/// in m_Providers are left alone, so sectors that share a provider add it only once.
		/// </summary>
		private void _InitSectorProviders(AdPriority.AdSector lSector)
		{
			if (m_Providers == null) {
				m_Providers = new List<IAdProvider> (lSector._providers.Length);
			}

			for (int i = 0; i < lSector._providers.Length; i++) {
                DebugLog("FNAP - Provider: " + lSector._providers[i]);
                // A provider missing from the tier table is always started.
                if (m_ProviderTiers.ContainsKey(lSector._providers[i]) && m_ProviderTiers[lSector._providers[i]] > m_TierSetting) {
					DebugLog("Provider: " + lSector._providers[i] + " does not meet the tier requirements, will not initialize");
				} else {
					_InitProvider(lSector._providers[i]);
				}
			}
		}

		private void _InitProvider(string lProvider) {
			// Without a subscriber, no provider object is created, so m_Providers stays empty and
			// every sector is skipped.
			if (OnPluginCreated == null) {
				DebugLogError("Unable to initialize providers unless a callback is supplied for SelnoRelAdManager.OnPluginCreated");
				return;
			}
			if (m_Providers != null) {
				for (int i = 0; i < m_Providers.Count; i++) {
					// Names are compared case-insensitively against getName(), so "admob" in the
					// plan matches "AdMob".
					if (lProvider.ToLower().Equals (m_Providers [i].getName ().ToLower())) {
						DebugLog ("FNAP - Not initialising " + m_Providers [i].getName () + " as it is already initialised");
						return;
					}
				}
				
				DebugLog("FNAP - Generating game object for provider: " + lProvider);
				IAdProvider lProviderObject = null;
				// Names with an empty branch, and unknown names, leave lProviderObject null and
				// are not added.
				if (lProvider.ToLower().Equals("supersonic")) {
					lProviderObject = FFSuperSonic.GetOrCreateGameObject(m_Transform);
				} else if (lProvider.ToLower().Equals("admob")) {
					lProviderObject = FFAdMob.GetOrCreateGameObject(m_Transform);
				} else if (lProvider.ToLower().Equals("adcolony")) {

				} else if (lProvider.ToLower().Equals("applovin")) {

				} else if (lProvider.ToLower().Equals("chartboost")) {
					lProviderObject = FFChartBoostSuperSonic.GetOrCreateGameObject (m_Transform); 
				} else if (lProvider.ToLower ().Equals ("flurry")) {
					lProviderObject = FFFlurryAds.GetOrCreateGameObject (m_Transform);
				} else if (lProvider.ToLower().Equals("inmobi")) {

				} else if (lProvider.ToLower().Equals("tapjoy")) {

				} else if (lProvider.ToLower().Equals("unityads")) {

				} else if (lProvider.ToLower().Equals("vungle")) {

				} else if (lProvider.ToLower().Equals("facebookaudience")) {
					lProviderObject = FFFacebookAudience.GetOrCreateGameObject(m_Transform);
				}
				if (lProviderObject != null) {
					// The subscriber is invoked before the provider is added to the list.
					OnPluginCreated(lProviderObject);
					m_Providers.Add(lProviderObject);
				}
			}
		}

		/// <summary>
		/// Bases the init v2.
		/// Calls initialize on the sdk stack, populating sectors etc.
		/// Loads all settings and inits.
		/// </summary>
		public void GetOrLoadPriorityList()
		{
			// Runs at Init and on every resume that showAd did not flag.
			DebugLogWarning("GetOrLoadPriorityList() called.");
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				AdPriority.GetAdPriority lPriorityRequest = new AdPriority.GetAdPriority (_GetPlatformCode ());

				// -1 means no cached version. It is sent so the server can reply with the same
				// version when the local copy is current.
				if(!User.Instance.GetSetting(LOCAL_VERSION, out lPriorityRequest.DataVersion)){
					lPriorityRequest.DataVersion = -1;
				}

				DebugLog("Request lists client data version as: " + lPriorityRequest.DataVersion);

				lPriorityRequest.selnorelRequestCompleteCallback = delegate(SelnoRelRequest request) {
					if (request.selnorelError != null) {
						DebugLogWarning("SelnoRelError: " + request.selnorelError.message);
						_LoadCachedPriorityList ();
					} else if (request.selnorelResponse != null) {
						DebugLogWarning("Selnorel response acquired, casting response and processing.");
						AdPriority.GetAdPriorityResponse lAdPriority = request.selnorelResponse as AdPriority.GetAdPriorityResponse;
						// A matching version means the cached JSON is reused and the local cache
						// is not rewritten.
						if(lAdPriority.DataVersion == lPriorityRequest.DataVersion){
							DebugLogWarning("Selnorel response indicates local data is up to date, reverting to cached priority data.");
							_LoadCachedPriorityList();
                        } else { 
							_HandlePrioritySetting(lAdPriority, true);
						}
					} else {
						DebugLogWarning("Failed to return PriorityResponse object.");
						_LoadCachedPriorityList();
					}
				};

				// Network errors are routed to selnorelError, so connectivity failures take the
				// cache path as well.
				m_SelnoRel.Send(lPriorityRequest, new BasicSelnoRelter.Options() { networkErrorAsSelnoRelError = true });
			} else {
				DebugLogWarning("No connection, going straight to load cached priority list.");
				_LoadCachedPriorityList();
			}
		}
        



		/// <summary>
		/// Order of sources: the plan saved in user settings, then the bundled pre-cache file entry
		/// for this platform.
		/// </summary>
		private void _LoadCachedPriorityList()
		{
			DebugLog("Loading local cached priority list.");


            string lPriorityListString = string.Empty;
            if (!User.Instance.GetSetting(LOCAL_CACHE_KEY, out lPriorityListString))
            {
                if (m_PreCachedPriorityList == null)
                {
                    m_PreCachedPriorityList = Resources.Load<TextAsset>(PRECACHE_FILE);
                }

                if (m_PreCachedPriorityList != null)
                {
                    // The pre-cache file is a JSON object keyed by platform code, and each value
                    // is a JSON string holding a full plan.
                    Dictionary<string, object> lPreCacheData = Json.Deserialize(m_PreCachedPriorityList.text) as Dictionary<string, object>;

                    if (lPreCacheData.ContainsKey(_GetPlatformCode()))
                    {
                        lPriorityListString = lPreCacheData[_GetPlatformCode()] as string;
                    }
                }
            }

            AdPriority.GetAdPriorityResponse lCrashResult = new AdPriority.GetAdPriorityResponse();
            lCrashResult.Deserialise(EvneDor.MiniJSON.Json.Deserialize(lPriorityListString) as Dictionary<string, object>);

			if (lCrashResult != null) {
				_HandlePrioritySetting(lCrashResult, false);
			} else {
				DebugLogError("Failed to load local cached priority list.");
			}
		}

		/// <summary>
		/// lOverrideLocalCache is true only for fresh server data, so a plan loaded from the cache
		/// is never written back over itself.
		/// </summary>
		private void _HandlePrioritySetting(AdPriority.GetAdPriorityResponse lPriorityResponse, bool lOverrideLocalCache)
		{
			if (lPriorityResponse != null) {
				// A plan missing either list is rejected entirely and the current sectors remain.
				if (lPriorityResponse.Sectors == null) {
					DebugLogError ("Priority response contains no sector list, reads as null.");
					DebugLogError ("Priority response:\n" + lPriorityResponse.Serialise());
					return;
				}
				if (lPriorityResponse.AllProviders == null) {
					DebugLogError ("Priority response contains no AllProviders list, reads as null.");
					DebugLogError ("Priority response:\n" + lPriorityResponse.Serialise());
					return;
				}
				DebugLog ("Processing priority settings.");

				if (lOverrideLocalCache) {
					// we do not want to override local cache if the priority response was loaded locally, obvs
					User.Instance.SetSetting (LOCAL_CACHE_KEY, lPriorityResponse.Serialise ());
				}

				// The version is saved even when loading from the cache. A negative version is
				// never stored.
				if (lPriorityResponse.DataVersion > -1) {
					User.Instance.SetSetting (LOCAL_VERSION, lPriorityResponse.DataVersion);
				}

				_ProcessAdFlags (lPriorityResponse.AdFlags);

				if (m_Sectors == null) {
					m_Sectors = new Dictionary<string, FFAdSector> (lPriorityResponse.Sectors.Length);
				}
				// Sectors are rebuilt from scratch on every load. Providers created earlier stay
				// in m_Providers.
				m_Sectors.Clear ();

				m_ProviderTiers = new Dictionary<string, int> ();
				for (int i = 0; i < lPriorityResponse.AllProviders.Length; i++) {
					m_ProviderTiers.Add (lPriorityResponse.AllProviders [i], lPriorityResponse.GetProviderTier (lPriorityResponse.AllProviders [i]));
				}

				for (int i = 0; i < lPriorityResponse.Sectors.Length; i++) {
					DebugLog ("Processing Sector: " + lPriorityResponse.Sectors [i].Name);
					// Validation runs before any provider is started, so a blocked sector never
					// creates SDK objects.
					if (!_SectorValidForUse (lPriorityResponse.Sectors [i])) {
						continue;
					}

					DebugLog ("Sector'" + lPriorityResponse.Sectors [i].Name + "' has passed validation checks.");

					_InitSectorProviders(lPriorityResponse.Sectors[i]);
					// m_Providers is the shared list across all sectors. Each sector gets the
					// whole list alongside its own provider names.
					if (m_Providers == null || m_Providers.Count == 0) {
						continue;
					}

					DebugLog ("Meta data reads sector type as " + lPriorityResponse.Sectors [i].metaData.sectorType);
					FFAdSector lSector = new FFAdSector (
						lPriorityResponse.Sectors [i].Name,
						(FFAdSector.AdType)Enum.Parse (typeof(FFAdSector.AdType), lPriorityResponse.Sectors [i].metaData.sectorType),
						lPriorityResponse.Sectors [i]._providers,
						m_Providers
					);
					lSector.metaData = lPriorityResponse.Sectors [i].metaData;

					// Keys are stored lower-case. FindSector lower-cases its argument so that
					// lookups ignore case.
					m_Sectors.Add (lPriorityResponse.Sectors [i].Name.ToLower (), lSector);

					DebugLog ("Created Sector '" + lSector.sectorName + "' of type '" + (FFAdSector.AdType)Enum.Parse (typeof(FFAdSector.AdType), lPriorityResponse.Sectors [i].metaData.sectorType) + "' and provider count '" + m_Providers.Count + "'");
					if (m_LogMode == LoggingMode.Verbose) {
						string lLog = string.Empty;
						for (int j = 0; j < lPriorityResponse.Sectors [i]._providers.Length; j++) {
							lLog += lPriorityResponse.Sectors [i]._providers [j] + ", ";
						}
						DebugLog ("Created sector for: " + lPriorityResponse.Sectors [i].Name + " with providers: \n" + lLog + "\nActive plugin count: " + m_Providers.Count);
					}
				}
				// Runs once after all sectors are created, and only when at least one sector
				// exists. It does nothing when no sector is created.
				if (m_Sectors.Count > 0) {
					_ResetTimeBasedData ();
				}
			}
		}


		private string _GetPlatformCode()
		{
			return "GooglePlay";
		}

		private void _ProcessAdFlags(string lServerFlagString)
		{
			if (lServerFlagString == null) {
				lServerFlagString = string.Empty;
			}
			m_ProviderWhiteList = new List<string>();
			// An empty or null flag string becomes a one-element array holding an empty string.
			string[] lFlags = lServerFlagString.Split(',');

			// The plan's crash-test index goes to the crash detector, as the older FFAdverts did;
			// without it the detector's server index stays -1 and its check never arms.
			for (int i = 0; i < lFlags.Length; i++) {
				int lIndex;
				if (lFlags[i].StartsWith(CRASH_TEST_PREFIX) && WebViewCrashDetector.Instance != null) {
					WebViewCrashDetector.Instance.setServerTriggerIndex(int.TryParse(lFlags[i].Substring(CRASH_TEST_PREFIX.Length), out lIndex) ? lIndex : -1);
				}
			}

			if(OnProcessServerFlags != null)
			{
				OnProcessServerFlags(lFlags);
			}
		}

		/// <summary>
		/// Should be called when the game is paused or brought back to focus.
		/// </summary>
		public void handleActiveStateChange(bool paused)
		{
			// Only the resume edge is handled. Pausing does nothing here.
			if (paused == false) {
				if (!m_IgnoreNextResume) {
					GetOrLoadPriorityList ();
				} else {
					m_IgnoreNextResume = false;
				}

				if(m_ActiveCallback != null)
				{
					// When an advert was in progress, its provider gets three frames to report
					// before the advert counts as failed.
					StartCoroutine(_FallbackToFailedAdvert());
				}
			}
		}

		/// <summary>
		/// Call this instead of straight calling IAdManager.getAd(), also should be called when the game is brought back to focus. 
		/// @return true if a sector advert is availbel for the supplied sector name
		/// </summary>
		public bool isAdSectorAvailable(string lSectorName)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				FFAdSector lSector = FindSector (lSectorName);
				if (lSector != null) {

					// Every local limit is checked first. Provider readiness is queried last.
					if (IsCooldownActive (lSector) || IsWithinGracePeriod (lSector) || HasReachedImpressionsCap (lSector)) {
						return false;
					}

                    return lSector.isReady();
				}
			}
            return false;
		}

		/**
		 * Shows an advert for the supplied sector name
		 * @param lSectorName - The sector name/key to use when showing adverts - Please ensure these are unique
		 * @param callback - Callback is invoked when an advert completes (skipped of two minutes has passed), upon failure this is also invoked.
		 */
		public void showAd(string lSectorName, Action<AdvertDisplayResult> callback)
		{
			FFAdSector lSector = FindSector (lSectorName);
			if (lSector != null && lSector.isReady()) {
                // The wrapper clears m_ActiveCallback before running the caller's callback. The
                // cooldown starts when the advert reports back, not when it is shown.
                bool lResolved = false;
                m_ActiveCallback = delegate(AdvertDisplayResult result)
                {
                    if (lResolved)
                    {
                        return;
                    }
                    lResolved = true;
                    DebugLog("m_ActiveCallback has been called, nulling m_ActiveCallback to ensure fallback not used.");
                    m_ActiveCallback = null;
                    if (callback != null)
                    {
                        callback(result);
                    }
                    User.Instance.SetSetting(COOL_DOWN_PREFIX + lSector.sectorName, DateTime.Now.Ticks);
                };

				m_IgnoreNextResume = true;

				// we want to inform any users of FuzzyAds that an advert is about to kick off 
				if(OnPresentSector != null) 
				{
					OnPresentSector(lSector);
				}

				// The impression is counted before the advert is shown, so a failed show still
				// counts toward the daily cap.
				User.Instance.IncrementSetting(IMPRESSION_COUNT_PREFIX + lSector.sectorName, 1);

				lSector.showAd (m_ActiveCallback);
			} else if (callback != null) {
				callback (AdvertDisplayResult.Failed);
			}
		}

		/// <summary>
		/// Resolves a callback that the provider never called, so the caller always receives a
		/// result.
		/// </summary>
		private IEnumerator _FallbackToFailedAdvert()
		{
			DebugLog("_FallbackToFailedAdvert() has started, active provider has 3 frames to resolve.");
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			if(m_ActiveCallback != null)
			{
				DebugLog("_FallbackToFailedAdvert() complete, failing advert by default.");

				m_ActiveCallback(AdvertDisplayResult.Failed);
				m_ActiveCallback = null;
			}
		}

		/// <summary>
		/// Determines if a meta Cooldown is set, and if so, determines if a cooldown period is currenlty active
		/// </summary>
		public bool IsCooldownActive(FFAdSector lSector)
		{
			// The cooldown is in seconds. For example, a value of 300 blocks the sector for
			// 3,000,000,000 ticks after the last completion.
			if (lSector.metaData != null && lSector.metaData.impressionsCooldown > 0) {
				long lLastImpressionTicks = 0;
				if (User.Instance.GetSetting (COOL_DOWN_PREFIX + lSector.sectorName, out lLastImpressionTicks)) {
					long lCurrentTimeTicks = DateTime.Now.Ticks - lLastImpressionTicks;
					if (lCurrentTimeTicks < lSector.metaData.impressionsCooldown * TimeSpan.TicksPerSecond) {
						return true;
					}
				}
			}
			return false;
		}

		public bool HasReachedImpressionsCap(FFAdSector lSector)
		{
			// A cap of 0 or less means unlimited. The count only resets when the day changes.
			if (lSector.metaData != null && lSector.metaData.impressionsCap > 0) {
				int lImpressions = 0;
				if (User.Instance.GetSetting (IMPRESSION_COUNT_PREFIX + lSector.sectorName, out lImpressions)) {
					if (lImpressions >= lSector.metaData.impressionsCap) {
						return true;
					}
				}
			}
			return false;
		}

		public bool IsWithinGracePeriod(FFAdSector lSector)
		{
			// The grace period is in hours from the stored first-boot time. If no first boot has
			// been recorded, there is no grace period.
			if (lSector.metaData != null && lSector.metaData.gracePeriod > 0) {
				long lFirstBootTicks = 0;
				if (User.Instance.GetSetting (FIRST_BOOT_TICK_KEY, out lFirstBootTicks)) {
					long lCurrentTimeTicks = DateTime.Now.Ticks - lFirstBootTicks;
					if (lCurrentTimeTicks < lSector.metaData.gracePeriod * TimeSpan.TicksPerHour) {
						return true;
					}
				}
			}
			return false;
		}

		public FFAdSector FindSector(string lSectorName)
		{
			if (m_Sectors != null) {
				lSectorName = lSectorName.ToLower ();
				if (m_Sectors.ContainsKey (lSectorName)) {
					return m_Sectors [lSectorName];
				}
			}
			return null;
		}


		private bool _SectorValidForUse(AdPriority.AdSector lSector)
		{
			if (lSector.metaData == null) {
				DebugLog ("No meta data found for sector '" + lSector.Name + "' unable to validate");
				return false;
			}

			// A sector with no listed providers is rejected before any version or device checks
			// run.
			if (lSector._providers.Length == 0) {
				DebugLog ("Sector '" + lSector.Name + "' has no providers.");
				return false;
			}

			if (lSector.metaData != null) {
				int lCounter = 0;
				DebugLog ("Sector versionBlacklist string = " + lSector.metaData.versionBlacklist);
				// Matching is exact and ignores case. Entries are not trimmed, so "1.0, 1.1" lists
				// " 1.1" with a leading space.
				string[] lBlacklistedVersions = lSector.metaData.versionBlacklist.Split (',');
				for (; lCounter < lBlacklistedVersions.Length; lCounter++) {
					DebugLog ("Comparing appversion (" + m_AppVersion + ") against blacklist(" + lBlacklistedVersions[lCounter] + ")");
					if (m_AppVersion.Equals (lBlacklistedVersions [lCounter], StringComparison.OrdinalIgnoreCase)) {
						DebugLog ("Sector '" + lSector.Name + "' invalid, app version is on the sectors blacklist.");
						return false;
					}
				}

				if (!string.IsNullOrEmpty (lSector.metaData.minVersion) &&
				    _CompareVersion (lSector.metaData.minVersion, m_AppVersion) == VersionComparison.Lesser) {
					DebugLog ("Sector '" + lSector.Name + "' invalid, version number failed minimum version requirement");
					return false;
				}


				// The board name is read from Android once and then cached for later sectors.
				if (string.IsNullOrEmpty (m_DeviceModel)) {
					m_DeviceModel = _GetDeviceModel ();
				}

				lCounter = 0;
				DebugLog ("Meta data device blacklist string: " + lSector.metaData.deviceBlacklist);
				string[] lBlacklistedDevices = lSector.metaData.deviceBlacklist.Split (',');
				for (; lCounter < lBlacklistedDevices.Length; lCounter++) {
					DebugLog ("Comparing device model (" + m_DeviceModel + ") against blacklist(" + lBlacklistedDevices[lCounter] + ")");
					if (m_DeviceModel.Equals (lBlacklistedDevices [lCounter], StringComparison.OrdinalIgnoreCase)) {
						DebugLog ("Sector '" + lSector.Name + "' invalid, device model is on the sectors blacklist.");
						return false;
					}
				}
			}

			// The custom check runs last and only decides the result for sectors that passed every
			// built-in check.
			if (m_CustomMetaDataValidationMethod != null) {
				return m_CustomMetaDataValidationMethod (lSector.Name, lSector.metaData);
			}
			return true;
		}

		/// <summary>
		/// Looks at the current DayOfYear value to determine if any time bases values need resetting.
		/// </summary>
		private void _ResetTimeBasedData()
		{	
			// Counts and cooldowns are cleared when the day of year differs from the recorded day.
			// A gap of exactly one year reads as the same day.
			int lRecordedDay = 0;
			if (User.Instance.GetSetting (LAST_INIT_DAY_KEY, out lRecordedDay)) {
				if (DateTime.Now.DayOfYear != lRecordedDay) {
					foreach (FFAdSector lSector in m_Sectors.Values) {
						User.Instance.ClearSetting (IMPRESSION_COUNT_PREFIX + lSector.sectorName);
						User.Instance.ClearSetting (COOL_DOWN_PREFIX + lSector.sectorName);
					}
				}
			}
			User.Instance.SetSetting (LAST_INIT_DAY_KEY, DateTime.Now.DayOfYear);
			long lFirstBoot = 0;
			// The first-boot time is written once and never overwritten. The grace period counts
			// from it.
			if (!User.Instance.GetSetting (FIRST_BOOT_TICK_KEY, out lFirstBoot)) {
				User.Instance.SetSetting (FIRST_BOOT_TICK_KEY, DateTime.Now.Ticks);
			}
		}


		private VersionComparison _CompareVersion(string lVersionNumberA, string lVersionNumberB)
		{
			string[] lVersionNumberAParts = lVersionNumberA.Split('.');
			string[] lVersionNumberBParts = lVersionNumberB.Split('.');

			int lVersionNumberASegment = 0;
			int lVersionNumberBSegment = 0;
			// Only as many segments as the shorter version has are compared, so "1.2" and "1.2.5"
			// read as Equal.
			int lLongestVersion = lVersionNumberAParts.Length > lVersionNumberBParts.Length ? lVersionNumberBParts.Length : lVersionNumberAParts.Length;
			for (int i = 0; i < lLongestVersion; i++) {
				// A segment that is not an integer on either side is skipped rather than deciding
				// the result.
				if (int.TryParse (lVersionNumberAParts [i], out lVersionNumberASegment) && int.TryParse (lVersionNumberBParts [i], out lVersionNumberBSegment)) {
					if (lVersionNumberASegment > lVersionNumberBSegment) {
						return VersionComparison.Lesser;
					} else if (lVersionNumberASegment < lVersionNumberBSegment) {
						return VersionComparison.Greater;
					}
				}
			}
			return VersionComparison.Equal;
		}


		private string _GetDeviceModel()
		{
			/// WEBVIEW DEFICTS CAN BE A KILLER
			/// Gained from research into Samsung WebView forie
			/// It seems that Samsung when installed on S4 cause more devices than most other manufacteers to fail due to weird hardware shenanigans
			/// not throwing a null reference exception requlary enough and a resulting failure occurs within the Google/Samsung Webview Controller
			/// The code below allows our black list to black list any samsung devices to handle this case.

			// Example: http://stackoverflow.com/questions/18345441/is-there-any-way-to-get-a-device-board-cpu-in-android-by-unity3d
			AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build");
			// This returns Build.BOARD, not Build.MODEL, so device block lists must name boards.
			string lBoard = buildClass.GetStatic<string>("BOARD");
			return lBoard;
		}

		/// <summary>
		/// Stamps the cooldown under the given name. Pass the sector name exactly as stored,
		/// because this key is case-sensitive.
		/// </summary>
		public void ForceCooldownTrigger(string lSector)
		{
			User.Instance.SetSetting (COOL_DOWN_PREFIX + lSector, DateTime.Now.Ticks);
		}

		public void ForceCooldownTrigger(FFAdSector lSector)
		{
			ForceCooldownTrigger (lSector.sectorName);
		}

		public static void DebugLog(string lLog)
		{
			if (m_LogMode == LoggingMode.Verbose) {
				Debug.Log (string.Format ("[Advert]{0}", lLog));
			}
		}

		public static void DebugLogWarning(string lLog)
		{
			if (m_LogMode == LoggingMode.Verbose) {
				Debug.LogWarning (string.Format ("[Advert]{0}", lLog));
			}
		}

		public static void DebugLogError(string lLog)
		{
			if (m_LogMode == LoggingMode.Verbose) {
				Debug.LogError (string.Format ("[Advert]{0}", lLog));
			}	
		}
	}
}
