/*
 * Loads a server-driven cross-promotion popup and shows it on demand. On Start it waits for the
 * game controller's SelnoRelter, fetches the "CrossPromoPopup" static document and parses it into
 * a PromoConfig and a list of PromoData. A caller then picks a promo and calls RequestBundle.
 * RequestBundle checks the promo's button actions against the registered handlers and loads the
 * "PromoPopup" prefab from the promo's asset bundle. Once ReadyToShow is true, Show clones that
 * prefab and hooks each active button to _ButtonPressed. A press opens a URL or runs a registered
 * action, then plays the outro, whose completion destroys the popup and invokes the caller's close
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DalraLor
{
    public class CrossPromoPopup : MonoBehaviour
    {
        // Singleton
        public static CrossPromoPopup Instance { get; private set; }
        
        /// <summary>
        /// Null until the server config yields at least one promo entry that parses; see
        /// _ConfigLoaded.
        /// </summary>
        public List<PromoData> Promos { get { return m_Promos; } }
        public PromoConfig PromoConfig { get { return m_PromoConfig; } }
        /// <summary>
        /// True only after the load started by RequestBundle has finished and the prefab has passed
        /// ValidatePrefab; each new request resets it to false.
        /// </summary>
        public bool ReadyToShow { get { return m_ReadyToShow; } }
        public bool IsLoadingbundle { get { return m_IsLoadingBundle; } }
        public string LanguageCode { get { return m_LanguageCode; } }

        /// <summary>
        /// Passed to PopupInstance.Init, where it is the name of the localisation text asset loaded
        /// from the promo's bundle; defaults to English.
        /// </summary>
        private string m_LanguageCode = "en";

        private List<PromoData> m_Promos = null;
        private PromoConfig m_PromoConfig = null;
        /// <summary>
        /// Raised after a URL button opens its link, with the promo name, the lowercased button
        /// name and the URL.
        /// </summary>
        public PopupLinkActionDelegate OnLinkClicked;

        private bool m_ReadyToShow = false;
        private bool m_IsLoadingBundle = false;
        /// <summary>
        /// Component on the prefab asset loaded from the bundle, not a scene object; Show clones
        /// it.
        /// </summary>
        private PopupInstance m_LoadedObject = null;

        /// <summary>
        /// The live clone created by Show, destroyed again by _Close.
        /// </summary>
        private PopupInstance m_PopupInstance = null;
        /// <summary>
        /// Promo whose bundle is currently loaded or loading; RequestBundle unloads that bundle
        /// before replacing it.
        /// </summary>
        private PromoData m_PromoData = null;

        private Action m_OnClose = null;

        /// <summary>
        /// RegisterAction lowercases these keys, so they match the lowercased Action strings parsed
        /// in _ConfigLoaded.
        /// </summary>
        private Dictionary<string, PopupActionDelegate> m_RegisteredActions = null;

        [SerializeField]
        private UIFont[] m_Fonts;
        
        // Quick access to popup settings delegate
        public delegate void PopupActionDelegate(string lJsonData);

        /// <summary>
        /// Signature of OnLinkClicked.
        /// </summary>
        public delegate void PopupLinkActionDelegate(string lPopupName, string lButtonName, string lTargetUrl);
        
        // Singletoning our MonoBehaviour
        private void Awake()
        {
            // The first instance survives scene loads; any later copy destroys its own GameObject,
            // so only one stays active.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (this != Instance)
            {
                Destroy(gameObject);
            }
            
            // Stored under the key "log", so a button whose Action is "log" writes its Data to the
            // console.
            RegisterAction("Log", (string lData) => { DebugLog("LogAction: " + lData); });
        }
        
        /// <summary>
        /// Runs as a coroutine so it can poll once per frame until the game controller's
        /// SelnoRelter exists, since _RequestServerData sends through it.
        /// </summary>
        private IEnumerator Start()
        {
            while (SingletonMonoBehaviour<GameController>.Instance.SelnoRelter == null)
            {
                yield return null;
            }
            
            _RequestServerData();
        }
        
        public void RequestBundle(PromoData lPromo)
        {
            // A promo whose buttons name an action with no registered handler is rejected here,
            // and any earlier loaded state is left untouched.
            if (!IsPromoDataValid(lPromo))
            {
                DebugLogError("Unable to use promo data, it is incompatible with this client.");
                return;
            }
            
            // Unload the previously loaded bundle if there is one
            if (m_PromoData != null && !string.IsNullOrEmpty(m_PromoData.Bundle))
            {
                AssetBundles.AssetBundleManager.UnloadAssetBundle(m_PromoData.Bundle);
            }
            
            // Set Flags
            m_LoadedObject = null;
            // Cleared before the coroutine starts, so Show does nothing until the new prefab is
            // loaded and validated.
            m_ReadyToShow = false;
            m_PromoData = lPromo;
            m_IsLoadingBundle = true;
            
            // Fire off bundle load Coroutine
            StartCoroutine(_LoadBundle(m_PromoData.Bundle));
        }
        
        /// <summary>
        /// Does nothing unless ReadyToShow is true. Each call clones the loaded prefab under this
        /// object at local origin with unit scale and initialises it with the current promo,
        /// language and _Close. It then appends _ButtonPressed to each button's onClick list,
        /// creating the list when it is missing. lOnClosed replaces any earlier close callback.
        /// </summary>
        public void Show(Action lOnClosed = null)
        {
            if (m_ReadyToShow)
            {
                m_OnClose = lOnClosed;
                m_PopupInstance = Instantiate<PopupInstance>(m_LoadedObject).GetComponent<PopupInstance>();
                m_PopupInstance.transform.parent = transform;
                m_PopupInstance.transform.localPosition = Vector3.zero;
                m_PopupInstance.transform.localScale = Vector3.one;
                
                m_PopupInstance.Init(m_PromoData, m_LanguageCode, _Close);
                
                // Only buttons on active children are found, because GetComponentsInChildren is
                // called without includeInactive.
                UIButton[] lButtons = m_PopupInstance.GetComponentsInChildren<UIButton>();
                for (int i = 0; i < lButtons.Length; i++)
                {
                    if (lButtons[i].onClick == null)
                    {
                        lButtons[i].onClick = new List<EventDelegate>();
                    }
                    
                    lButtons[i].onClick.Add(new EventDelegate(_ButtonPressed));
                }
            }
        }
        
        public void SetLanguage(string lLanguageCode)
        {
            m_LanguageCode = lLanguageCode;
        }
        
        // Load bundle process
        private IEnumerator _LoadBundle(string lBundle)
        {
            // AssetBundleManager Ready?
            while (SingletonMonoBehaviour<FFBundleManager>.Instance == null || !FFBundleManager.Initialized)
            {
                yield return null;
            }

            // The loop above waits until the bundle manager exists and reports Initialized.
            // m_LoadedObject stays null if this load fails, which sends control to the failure
            // branch below.
            yield return StartCoroutine(LoadBundledGameObject(lBundle, "PromoPopup"));
            m_IsLoadingBundle = false;
            
            if (m_LoadedObject != null && m_LoadedObject.ValidatePrefab())
            {
                m_ReadyToShow = m_LoadedObject != null;
                DebugLog("Bundle load complete, ready to show? " + m_ReadyToShow);
            }
            else
            {
                // A failed or invalid load unloads the bundle and clears m_PromoData, so the next
                // RequestBundle has nothing left to unload.
                _Unload();
                m_ReadyToShow = false;
                DebugLogError("PopupInstance loaded failed validation checks.");
            }
        }
        
        /// <summary>
        /// Loads assetName as a GameObject from the bundle and stores its PopupInstance component
        /// in m_LoadedObject, or null when the object has none. Both early exits leave
        /// m_LoadedObject unchanged.
        /// </summary>
        private IEnumerator LoadBundledGameObject(string assetBundleName, string assetName)
        {
            // This is simply to get the elapsed time for this phase of AssetLoading.
            float startTime = Time.realtimeSinceStartup;
            
            // Load asset from assetBundle.
            AssetBundles.AssetBundleLoadAssetOperation request = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));
            if (request == null)
            {
                DebugLogError("Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".");
                yield break;
            }
            
            // Yields until the asynchronous load operation finishes.
            yield return StartCoroutine(request);
            
            // Get the asset.
            GameObject lLoadedObj = request.GetAsset<GameObject>();
            if (lLoadedObj == null)
            {
                DebugLogError("Failed to GetAsset from request");
                yield break;
            }
            
            m_LoadedObject = lLoadedObj.GetComponent<PopupInstance>();
            float elapsedTime = Time.realtimeSinceStartup - startTime;
            DebugLog(assetName + ((m_LoadedObject == null)? " was not" : " was") + " loaded successfully in " + elapsedTime + " seconds");
        }
        
        // Unload process
        private void _Unload()
        {
            if (m_PromoData != null) {
                AssetBundles.AssetBundleManager.UnloadAssetBundle(m_PromoData.Bundle);
                m_PromoData = null;
            }
            
            if (m_LoadedObject != null) {
                Destroy(m_LoadedObject);
                m_LoadedObject = null;
            }
        }
        
        /// <summary>
        /// Adds or replaces a handler. Names are lowercased, so "Log" and "log" refer to the same
        /// entry and the last registration wins.
        /// </summary>
        public void RegisterAction(string lName, PopupActionDelegate lDelegate)
        {
            if (m_RegisteredActions == null)
            {
                m_RegisteredActions = new Dictionary<string, PopupActionDelegate>();
            }
            
            lName = lName.ToLower();
            
            if (m_RegisteredActions.ContainsKey(lName))
            {
                m_RegisteredActions[lName] = lDelegate;
            }
            else
            {
                m_RegisteredActions.Add(lName, lDelegate);
            }
        }
        
        /// <summary>
        /// Writes one line per registered key under a heading, through DebugLog.
        /// </summary>
        public void LogRegisteredActions()
        {
            string lOutput = "CrossPromoPopup - Actions:";
            
            Dictionary<string, PopupActionDelegate>.Enumerator lEnum = m_RegisteredActions.GetEnumerator();
            while (lEnum.MoveNext())
            {
                lOutput += "\n" + lEnum.Current.Key;
            }
            
            DebugLog(lOutput);
        }
        
        private void _ButtonPressed()
        {
            //OK - This is where the promoted game comes to life - we want to send the user to its store listing
            string name = UIButton.current.name.ToLower();
            
            // The button's GameObject name is lowercased to match the lowercased keys stored by
            // _ConfigLoaded. A "url" action opens Data and notifies OnLinkClicked, and any other
            // action runs its registered handler with Data. An unknown button or action does
            // nothing. The outro plays in every case, so any press closes the popup.
            if (m_PromoData.Buttons.ContainsKey(name))
            {
                PromoData.ButtonAction lAction = m_PromoData.Buttons[name];
                
                if (lAction.Action.Equals("URL", StringComparison.OrdinalIgnoreCase))
                {
                    Application.OpenURL(lAction.Data);
                    
                    if (OnLinkClicked != null)
                    {
                        OnLinkClicked(m_PromoData.Name, name, lAction.Data);
                    }
                }
                else if (m_RegisteredActions != null && m_RegisteredActions.ContainsKey(lAction.Action))
                {
                    m_RegisteredActions[lAction.Action](lAction.Data);
                }
            }
            
            m_PopupInstance.PlayOutro();
        }
        
        /// <summary>
        /// Called by PopupInstance when its outro completes; it destroys the clone and then invokes
        /// the close callback given to Show.
        /// </summary>
        private void _Close()
        {
            Destroy(m_PopupInstance.gameObject);
            
            if (m_OnClose != null)
            {
                m_OnClose();
            }
        }
        
        // Flexible font support
        public UIFont GetFont(string lName)
        {
            // Linear search by exact, case-sensitive asset name; returns null when no fonts are
            // assigned or none match.
            if (m_Fonts != null)
            {
                for (int i = 0; i < m_Fonts.Length; i++)
                {
                    if (m_Fonts[i].name == lName)
                    {
                        return m_Fonts[i];
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Returns false as soon as one non-null button action other than "url" (in any case) lacks
        /// a registered handler. Null actions are ignored, and with no handler table every promo
        /// passes. Example: buttons install:url and reward:grant, with only "log" registered, fail
        /// on "grant".
        /// </summary>
        public bool IsPromoDataValid(PromoData lData)
        {
            bool lValid = true;

            Dictionary<string, PromoData.ButtonAction>.Enumerator lEnum = lData.Buttons.GetEnumerator();
            while (lEnum.MoveNext())
            {
                if (lEnum.Current.Value != null)
                {
                    if(lEnum.Current.Value.Action.Equals("url", StringComparison.OrdinalIgnoreCase))
                        continue;
                    
                    if (m_RegisteredActions != null)
                    {
                        if (!m_RegisteredActions.ContainsKey(lEnum.Current.Value.Action))
                        {
                            lValid = false;
                            break;
                        }
                    }
                }
            }

            return lValid;
        }
        
        // Server data request
        private void _RequestServerData()
        {
            // Asks the static data service for the "CrossPromoPopup" document. The callback logs
            // and stops on a service error or an unexpected response type; otherwise it parses
            // DocumentText as JSON and hands the root object to _ConfigLoaded.
            EvneDor.StaticDataAPI.Core.GetStaticDocumentRequest lReq = new EvneDor.StaticDataAPI.Core.GetStaticDocumentRequest();
            lReq.DocumentName = "CrossPromoPopup";
            
            lReq.selnorelRequestCompleteCallback = (lCompleteReq) =>
            {
                if (lCompleteReq.selnorelError != null)
                {
                    DebugLogError(lCompleteReq.selnorelError.message);
                    return;
                }
                
                DebugLog("Success!");
                EvneDor.StaticDataAPI.Core.GetStaticDocumentResponse lResponse = lCompleteReq.selnorelResponse as EvneDor.StaticDataAPI.Core.GetStaticDocumentResponse;
                
                if (lResponse == null)
                {
                    DebugLogError("Unable to cast response to expected type.");
                    return;
                }
                
                _ConfigLoaded(EvneDor.MiniJSON.Json.Deserialize(lResponse.DocumentText) as Dictionary<string, object>);
            };
            
            SingletonMonoBehaviour<GameController>.Instance.SelnoRelter.Send(lReq);
        }
        
        // Server data
        private void _ConfigLoaded(Dictionary<string, object> lServerData)
        {
            // Expected shape: CrossPromo holds Config (MinFrequencyHours, GracePeriodHours,
            // FixedVisitInterval) and PromoDefs, a list of entries with Name, Bundle, MinVersion
            // and Buttons mapping button names to Action and Data. Without a CrossPromo key
            // nothing changes.
            if (lServerData.ContainsKey("CrossPromo"))
            {
                m_Promos = new List<PromoData>();
                
                Dictionary<string, object> lPromoData = lServerData["CrossPromo"] as Dictionary<string, object>;
                Dictionary<string, object> lPromoConfig = lPromoData[PromoConfig.CONFIG_KEY] as Dictionary<string, object>;
                m_PromoConfig = new PromoConfig();
                
                // JSON numbers can arrive as different numeric types, so Convert is used. These
                // reads sit outside the per-promo try, so a missing config key throws out of this
                // method.
                m_PromoConfig.MinFrequencyHours = (float)Convert.ToDouble(lPromoConfig[PromoConfig.MIN_FREQUENCY_HOURS]);
                m_PromoConfig.GracePeriodHours = (float)Convert.ToDouble(lPromoConfig[PromoConfig.GRACE_PERIOD_HOURS]);
                m_PromoConfig.FixedVisitInterval = Convert.ToInt32(lPromoConfig[PromoConfig.FIXED_VISIT_INTERVAL]);
                
                List<object> lPromoList = lPromoData[PromoData.PROMO_KEY] as List<object>;
                
                for (int i = 0; i < lPromoList.Count; i++)
                {
                    // Each entry is parsed on its own. A missing key or wrong type throws, and
                    // that entry is logged with its index and skipped while the rest still load.
                    try
                    {
                        Dictionary<string, object> lData = lPromoList[i] as Dictionary<string, object>;
                        
                        PromoData lPromoData2 = new PromoData();
                        lPromoData2.Name = lData[PromoData.NAME_KEY] as string;
                        lPromoData2.Bundle = lData[PromoData.BUNDLE_KEY] as string;
                        lPromoData2.MinVersion = lData[PromoData.MIN_VERSION_KEY] as string;
                        
                        Dictionary<string, object> lActions = lData[PromoData.BUTTONS_KEY] as Dictionary<string, object>;
                        foreach (KeyValuePair<string, object> pair in lActions)
                        {
                            Dictionary<string, object> lButtonData = pair.Value as Dictionary<string, object>;
                            // Button names and actions are lowercased here, which _ButtonPressed
                            // and IsPromoDataValid rely on. Example: "Install" with Action "URL"
                            // is stored as install with action url.
                            lPromoData2.AddButtonAction(pair.Key.ToLower(), new PromoData.ButtonAction { Action = (lButtonData["Action"] as string).ToLower(), Data = lButtonData["Data"] as string});
                        }
                        
                        m_Promos.Add(lPromoData2);
                    }
                    catch (Exception lEx)
                    {
                        DebugLogError("Unable to process PromoData at position: " + i + "\n" + lEx.Message);
                        continue;
                    }
                }
                
                // An empty list becomes null, so Promos reads null both before loading and when no
                // entry parsed.
                if (m_Promos.Count == 0)
                {
                    m_Promos = null;
                }
            }
        }
        
        /// <summary>
        /// Prefixes each message with [CrossPromoPopup], with no space after it.
        /// </summary>
        private void DebugLog(string lMessage)
        {
            Debug.Log(string.Format("[CrossPromoPopup]{0}", lMessage));
        }
        
        private void DebugLogWarning(string lMessage)
        {
            Debug.LogWarning(string.Format("[CrossPromoPopup]{0}", lMessage));
        }
        
        private void DebugLogError(string lMessage)
        {
            Debug.LogError(string.Format("[CrossPromoPopup]{0}", lMessage));
        }
    }
}
