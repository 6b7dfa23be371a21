/*
 * Loads single assets out of downloadable bundles through the AssetBundles manager and hands each
 * one to a callback. Start calls ReInit, which runs _Initialize as a coroutine that points the
 * manager at BundleRootURL and waits for the manifest before setting the static Initialized flag.
 * LoadBundledAsset waits on that flag, so a load started early waits until the manifest is in.
 * PreloaderLoadBundle picks the generic type from a BundleMarker's defaultType and forwards to
 * LoadBundledAsset.
 */
using System;
using System.Collections;
using UnityEngine;
using AssetBundles;
using System.Collections.Generic;

public class FFBundleManager : SingletonMonoBehaviour<FFBundleManager>
{
    /// <summary>
    /// Describes one bundle for preloading: the bundle name, the asset to fetch from it and the
    /// type that PreloaderLoadBundle switches on.
    /// </summary>
    public class BundleMarker
    {
        internal bool enabled;
        public string name;
        public string defaultAsset;
        public Type defaultType;
    }

    [SerializeField] private string m_LiveUrl;

    [SerializeField] private string m_DevUrl;

    // Set these static booleans to determine what we're bundling
    public const string AUDIO = "audio";
    /// <summary>
    /// Each name is a bundle key passed as lBundle; every paired _BUNDLED constant is false here.
    /// </summary>
    public const bool AUDIO_BUNDLED = false;

    public const string IN_GAME_CHARS = "characters_ingame";
    public const bool IN_GAME_CHARS_BUNDLED = false;

    public const string MENU_CHARS = "characters_menu";
    public const bool MENU_CHARS_BUNDLED = false;

    public const string MINI_GAME_CHARS = "characters_minigame";
    public const bool MINI_GAME_CHARS_BUNDLED = false;

    public const string KNOCK_TEXTURES = "characters_knock";
    public const bool KNOCK_TEXTURES_BUNDLED = false;
    /// <summary>
    /// Static so callers can check readiness without the instance; false from each ReInit until the
    /// manifest request finishes.
    /// </summary>
    public static bool Initialized { get; private set; }
    public static bool LoadingBundle { get; private set; }

    public string BundleRootURL
    {
        get
        {
            return Debug.isDebugBuild ? m_DevUrl : m_LiveUrl;
        }
    }

    void Start()
    {
        ReInit();
    }

    public void ReInit()
    {
        FFBundleManager.Initialized = false;
        StartCoroutine(this._Initialize());
    }

    IEnumerator _Initialize()
    {
        Initialized = false;
        AssetBundles.AssetBundleManager.ClearAll();
        // The source URL must be set before Initialize, which starts the manifest request against
        // it.
        AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(BundleRootURL);
        AssetBundleLoadManifestOperation request = AssetBundles.AssetBundleManager.Initialize();
        // If Initialize returns null, Initialized stays false and every LoadBundledAsset call
        // keeps waiting.
        if (request != null)
        {
            yield return StartCoroutine(request);
            FFBundleManager.Initialized = true;
        }
    }

    /// <summary>
    /// The callback gets the loaded asset, or null when nothing was found, and is not called at all
    /// when the request could not be created.
    /// </summary>
    public IEnumerator LoadBundledAsset<T> (string lBundle, string lAssetName, Action<UnityEngine.Object> lCallback) where T : UnityEngine.Object
    {
        if(lCallback == null)
        {
            DebugLogError("Must supply a callback for completion of the asset bundle load.");
            yield break;
        }
        // Polls once per frame until the singleton exists and the manifest has loaded; there is no
        // timeout.
        while( SingletonMonoBehaviour<FFBundleManager>.Instance == null || Initialized == false )
        {
            yield return null;
        }
        float startTime = Time.realtimeSinceStartup;

        // Load asset from assetBundle.
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(lBundle, lAssetName, typeof (T));
        if (request == null)
        {
            DebugLogError("Failed AssetBundleLoadAssetOperation on " + lAssetName + " from the AssetBundle " + lBundle + ".");
            yield break;
        }
        else
        {
            yield return StartCoroutine(request);
            // A null result is still passed to the callback below, so the caller must handle it.
            UnityEngine.Object lLoadedObj = request.GetAsset<T>();
            if( lLoadedObj == null )
            {
                DebugLogError("Failed to GetAsset from request");
            }

            // Calculate and display the elapsed time.
            float elapsedTime = Time.realtimeSinceStartup - startTime;
            DebugLog(lAssetName + (lLoadedObj == null ? " was not" : " was") + " loaded successfully in " + elapsedTime + " seconds");

            LoadingBundle = false;
            if (lCallback != null)
                lCallback(lLoadedObj);
        }
    }

    /// <summary>
    /// Only exact matches on Texture2D, GameObject, AudioClip, ScriptableObject and Material load;
    /// any other defaultType, including a subclass of ScriptableObject, finishes without calling
    /// lCallback.
    /// </summary>
    public IEnumerator PreloaderLoadBundle(BundleMarker lBundle, Action<UnityEngine.Object> lCallback)
    {
        if(lBundle.defaultType == typeof(Texture2D))
            yield return StartCoroutine(SingletonMonoBehaviour<FFBundleManager>.Instance.LoadBundledAsset<Texture2D>(lBundle.name, lBundle.defaultAsset, lCallback));
        else if (lBundle.defaultType == typeof(GameObject))
            yield return StartCoroutine(SingletonMonoBehaviour<FFBundleManager>.Instance.LoadBundledAsset<GameObject>(lBundle.name, lBundle.defaultAsset, lCallback));
        else if (lBundle.defaultType == typeof(AudioClip))
            yield return StartCoroutine(SingletonMonoBehaviour<FFBundleManager>.Instance.LoadBundledAsset<AudioClip>(lBundle.name, lBundle.defaultAsset, lCallback));
        else if (lBundle.defaultType == typeof(ScriptableObject))
            yield return StartCoroutine(SingletonMonoBehaviour<FFBundleManager>.Instance.LoadBundledAsset<ScriptableObject>(lBundle.name, lBundle.defaultAsset, lCallback));
        else if (lBundle.defaultType == typeof(Material))
            yield return StartCoroutine(SingletonMonoBehaviour<FFBundleManager>.Instance.LoadBundledAsset<Material>(lBundle.name, lBundle.defaultAsset, lCallback));
    }
    private void DebugLog(string lMessage)
    {
    }
    private void DebugLogWarning(string lMessage)
    {
    }
    private void DebugLogError(string lMessage)
    {
    }
}
