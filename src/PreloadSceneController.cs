/*
 * Runs the preload scene and loads the game scene once the splash, bundle and login flags are all
 * true. Start sets the loading label, starts asset loading and starts the splash tween.
 * SpashScreenComplete and BundlesComplete each set their own flag and proceed only if the other
 * flags are already set, so whichever finishes last calls _ProceedToGame. A connection failure
 * stops coroutines and shows a retry popup, and its handler reinitialises the bundle manager and
 * reruns Start through _Retry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using AssetBundles;

public class PreloadSceneController : MonoBehaviour
{
    [SerializeField] private GameObject		m_SplashScreens;
    [SerializeField] private GameObject		m_Controllers;
    [SerializeField] private GameObject		m_BundleDisplay;
    [SerializeField] private ClippedProgressBar	m_ProgressBar;
    [SerializeField] private MessagePopup	m_MessagePopup;
    [SerializeField] private UILabel		m_LoadingLabel;
    [SerializeField] private SelsaVan		m_SelsaVan;

    private AsyncOperation	m_LoadOperation;

    private float		m_BundleSteps;
    private float		m_ActiveStep;
    private bool		m_SplashComplete;
    private bool		m_BundlesComplete;
    private int			m_LoadedCount;

    [SerializeField]
    private TweenColor	m_SplashTween;
    private bool m_LoginComplete = true;

    // Use this for initialization
    void Awake()
    {
        // Done in Awake so the van is on and shaders are warmed before Start begins loading.
        m_SelsaVan.m_State = SelsaVan.eBehaviors.On;
        
        Shader.WarmupAllShaders();
    }

    // Use this for initialization
    void Start()
    {
        m_LoginComplete = true;
        PlayerPrefs.SetInt("HasLoadedBefore", 1);
        
        if (PlayerPrefs.GetInt("HasLoadedBefore",-1) == -1)
        {
            m_LoadingLabel.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.DownloadingShort);
            if (Application.internetReachability == NetworkReachability.NotReachable) _DownloadFailed();
            else
            {
                StartBundleLoad();
                StartSplashScreens();
            }
        }
        else
        {
            m_LoadingLabel.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Loading);
            // Bundle loading starts before the splash. If AudioManager already exists, the
            // coroutine can reach BundlesComplete inside this call while m_SplashComplete is still
            // false, so proceeding then waits for the splash.
            StartBundleLoad();
            StartSplashScreens();
        }
        m_LoginComplete = true;
        // Covers the case where both flags are already true when Start finishes; otherwise the
        // later completion callback proceeds.
        if (m_SplashComplete && m_BundlesComplete)
        {
            _ProceedToGame();
        }
    }

    IEnumerator _Retry()
    {
        // The popup's transition callback is cleared first so a later close of the popup doesn't
        // start another retry.
        MessagePopup.Instance.OnTransitionOutComplete = null;
        yield return new WaitForSeconds(0.5f);
        m_SplashScreens.gameObject.SetActive(false);
        m_BundleDisplay.gameObject.SetActive(false);
        m_MessagePopup.gameObject.SetActive(false);
        // Both flags are reset before Start so neither completion check sees a true left over from
        // the failed attempt.
        m_SplashComplete = false;
        m_BundlesComplete = false;
        m_SplashTween.ResetToBeginning();
        m_SplashTween.enabled = false;
        Start();
    }

    void StartSplashScreens()
    {
        m_SplashComplete = false;
        m_SplashScreens.gameObject.SetActive(true);
        m_SplashTween.ResetToBeginning();
        m_SplashTween.PlayForward();
    }

    void StartBundleLoad()
    {
        m_BundlesComplete = false;

        var obbpath = OBBDownloadHelper.GetMainOBBPath(-1);
        if (File.Exists(obbpath))
        {
            Debug.Log("OBB file already exists, proceeding as if download had completed.");
            File.Delete(obbpath);
        }
        
        StartCoroutine(_LoadAssetBundles());
    }

    public void SpashScreenComplete()
    {
        m_SplashComplete = true;
        m_SplashScreens.SetActive(false);
        if (m_BundlesComplete && m_LoginComplete)
        {
            _ProceedToGame();
        }
    }

    public void BundlesComplete()
    {
        m_BundlesComplete = true;
        if (m_SplashComplete && m_LoginComplete)
        {
            _ProceedToGame();
        }
    }

    void _ProceedToGame()
    {
        PlayerPrefs.SetInt("HasLoadedBefore", 1);
        FFDownloader.ClearNotifications();
        Application.LoadLevel("scene");
    }

    void Update()
    {
        // Each non-null active download writes the bar in turn, so with several downloads the one
        // enumerated last sets the displayed value.
        if (m_ActiveStep < (m_BundleSteps - 1))
        {
            // Update the progress bar based on the current download value.
            var downloads = AssetBundleManager.ActiveDownloads;
            var downloadsEnumerator = downloads.GetEnumerator();
            while (downloadsEnumerator.MoveNext())
            {
                if (downloadsEnumerator.Current.Value != null)
                {
                    _UpdateProgress(downloadsEnumerator.Current.Value.progress);
                }
            }
        }
    }

    /// <summary>
    /// Polls once per frame until AudioManager.Instance exists, because the audio load below uses
    /// it.
    /// </summary>
    private IEnumerator _LoadAssetBundles()
    {
        m_BundleDisplay.SetActive(true);
        m_Controllers.SetActive(true);

        while(AudioManager.Instance == null)
        {
            yield return null;
        }

        AudioManager.Instance.AndroidLoadFromResources();

        m_ProgressBar.gameObject.SetActive(false);
        BundlesComplete();
    }

    void _UpdateProgress(float lStepProgress)
    {
        // Each of the m_BundleSteps steps gets an equal share of the bar. With 4 steps, step index
        // 1 and lStepProgress 0.5, the value is 0.25 + 0.25 * 0.5 = 0.375.
        float stepValue = 1.0f / m_BundleSteps;
        float baseStepValue = m_ActiveStep * stepValue;
        m_ProgressBar.SetValue(baseStepValue + (stepValue * lStepProgress), 0.0f);
    }

    /// <summary>
    /// Asset loaded.
    /// </summary>
    private void _BundleLoaded(UnityEngine.Object lObject)
    {
        if(lObject != null)
        {
            m_LoadedCount++;
        }

        Debug.Log("Asset Loaded: " + ((lObject)?lObject.name:"null Object"));
    }

    void _DownloadFailed()
    {
        // Stops the loading coroutine so it can't report BundlesComplete behind the error popup.
        StopAllCoroutines();

        m_MessagePopup.gameObject.SetActive(true);
        // The Retry action only installs an OnTransitionOutComplete handler, so the reinit and
        // _Retry run after the popup has finished closing, not on the button press.
        MessagePopup.ShowMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.menu_store_error), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connection), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Retry),
            ()=> { MessagePopup.Instance.OnTransitionOutComplete = () => { FFBundleManager.Instance.ReInit(); StartCoroutine(_Retry()); }; } );

        m_ProgressBar.SetValue(0f,0f);
        m_BundleDisplay.SetActive(false);
        m_SplashScreens.SetActive(false);
    }
}
