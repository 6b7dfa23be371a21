/*
 * Downloads asset bundles with WWW from the source URL and keeps them with a reference count.
 * Its Update (on a GameObject made by the first load) collects finished downloads and ticks every
 * operation in progress, so coroutines yielding on an operation finish.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleManager : MonoBehaviour
	{
		/// <summary>
		/// Serves as both the URL subfolder and the name of the manifest bundle that Initialize
		/// loads.
		/// </summary>
		const string PLATFORM = "Android";

		static string m_BaseDownloadingURL = "";
		/// <summary>
		/// The one component whose Update drives downloads and operations; LoadAssetBundle creates
		/// it on first use.
		/// </summary>
		static AssetBundleManager m_Ticker;
		static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		/// <summary>
		/// One WWW per bundle name while it downloads; a key here stops a repeat load from starting
		/// a second download.
		/// </summary>
		static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
		/// <summary>
		/// A failure stays until LoadAssetBundle retries that name; GetLoadedAssetBundle checks it
		/// before loaded bundles.
		/// </summary>
		static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
		static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

		public static AssetBundleManifest AssetBundleManifestObject { get; set; }

		/// <summary>
		/// Returns the live dictionary, so it changes as downloads start and finish.
		/// </summary>
		public static Dictionary<string, WWW> ActiveDownloads
		{
			get { return m_DownloadingWWWs; }
		}

		// The URL ends with "/"; bundles live in its platform folder, as does the manifest bundle.
		public static void SetSourceAssetBundleURL(string url)
		{
			m_BaseDownloadingURL = url + PLATFORM + "/";
		}

		/// <summary>
		/// SetSourceAssetBundleURL must run first, because the URL is read when the download
		/// starts.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			LoadAssetBundle(PLATFORM);
			AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(PLATFORM, "AssetBundleManifest", typeof(AssetBundleManifest));
			m_InProgressOperations.Add(operation);
			return operation;
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
		{
			LoadAssetBundle(assetBundleName);
			AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
			m_InProgressOperations.Add(operation);
			return operation;
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			LoadedAssetBundle bundle;
			// Unknown names are ignored. With a count of 2, the first call leaves 1 and the second
			// reaches 0, unloads the bundle while keeping assets already taken from it, and
			// forgets the name.
			if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle) && --bundle.m_ReferencedCount == 0)
			{
				bundle.m_AssetBundle.Unload(false);
				m_LoadedAssetBundles.Remove(assetBundleName);
			}
		}

		/// <summary>
		/// Unloads every bundle whatever its count and disposes unfinished downloads; dropped
		/// operations are never ticked again.
		/// </summary>
		public static void ClearAll()
		{
			foreach (LoadedAssetBundle bundle in m_LoadedAssetBundles.Values)
				bundle.m_AssetBundle.Unload(false);
			foreach (WWW download in m_DownloadingWWWs.Values)
				download.Dispose();
			m_LoadedAssetBundles.Clear();
			m_DownloadingWWWs.Clear();
			m_DownloadingErrors.Clear();
			m_InProgressOperations.Clear();
			AssetBundleManifestObject = null;
		}

		internal static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			LoadedAssetBundle bundle = null;
			// A recorded error wins and leaves bundle null; with no error, null means the bundle
			// is still downloading or was never requested.
			if (!m_DownloadingErrors.TryGetValue(assetBundleName, out error))
				m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			return bundle;
		}

		// A bundle already loaded gains a reference; one not loaded nor downloading starts a download.
		static void LoadAssetBundle(string assetBundleName)
		{
			if (m_Ticker == null)
			{
				m_Ticker = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
				// Keeps the ticker alive across scene loads so downloads keep progressing.
				DontDestroyOnLoad(m_Ticker.gameObject);
			}
			LoadedAssetBundle bundle;
			if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
				bundle.m_ReferencedCount++;
			else if (!m_DownloadingWWWs.ContainsKey(assetBundleName))
			{
				// Clears an earlier failure so operations for this retry wait for the new download
				// instead of failing at once.
				m_DownloadingErrors.Remove(assetBundleName);
				m_DownloadingWWWs.Add(assetBundleName, new WWW(m_BaseDownloadingURL + assetBundleName));
			}
		}

		void Update()
		{
			// Finished keys are removed after the loop, since a Dictionary cannot change while it
			// is enumerated.
			List<string> finished = new List<string>();
			foreach (KeyValuePair<string, WWW> download in m_DownloadingWWWs)
			{
				WWW www = download.Value;
				if (www.error == null && !www.isDone)
					continue;
				// A download that finished without error but holds no bundle is reported with the
				// fallback text.
				AssetBundle bundle = www.error == null ? www.assetBundle : null;
				if (bundle != null)
					m_LoadedAssetBundles[download.Key] = new LoadedAssetBundle(bundle);
				else
					m_DownloadingErrors[download.Key] = "Failed downloading bundle " + download.Key + " from " + m_BaseDownloadingURL + ": " + (www.error ?? "not an asset bundle");
				finished.Add(download.Key);
			}
			foreach (string key in finished)
			{
				m_DownloadingWWWs[key].Dispose();
				m_DownloadingWWWs.Remove(key);
			}
			// i advances only for kept operations; RemoveAt shifts the next one into slot i.
			for (int i = 0; i < m_InProgressOperations.Count;)
			{
				if (m_InProgressOperations[i].Update())
					i++;
				else
					m_InProgressOperations.RemoveAt(i);
			}
		}
	}
}
