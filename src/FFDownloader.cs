/*
 * Wraps a native Android download plugin through JNI calls so a file is fetched to a temporary
 * path and moved into place when done. A DownloadRequest is built fluently, and each change to its
 * URL or target recomputes a PlayerPrefs key and temp file name from an MD5 of both. Download
 * stores the native download ID under that key, and a later Download with the same URL and target
 * passes it back to the plugin. Reading Status clears the key once the download ends and, on
 * success, moves the temp file, so Status must be polled for the file to reach its destination.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class FFDownloader
{
    /// <summary>
    /// Used for both the PlayerPrefs key and the temp file name, so a temp file has the same name
    /// as its key.
    /// </summary>
    private const string PREFIX = "FFDownload_";

    /// <summary>
    /// Status fills this by Enum.Parse on the plugin's status string, so each member name must
    /// match that string exactly or the parse throws.
    /// </summary>
    public enum DownloadStatus
    {
        STATUS_UNKNOWN = 0,
        STATUS_SUCCESSFUL = 1,
        STATUS_FAILED = 2,
        STATUS_PAUSED = 3,
        STATUS_PENDING = 4,
        STATUS_RUNNING = 5
    };

    public class DownloadRequest
    {
        private bool m_UseNotification = false;

        private string m_Url = string.Empty;
        private string m_Destination = string.Empty;
        private string m_Title = string.Empty;
        private string m_Description = string.Empty;
        private string m_IconResource = string.Empty;
        private string m_PrefsKey = string.Empty;
        private string m_TmpPath = string.Empty;

        public string URL { get { return m_Url; } }
        public string Destination { get { return m_Destination; } }
        public string PrefsKey { get { return m_PrefsKey; } }
        public string TempPath { get { return m_TmpPath; } }
        public string Title { get { return m_Title; } }
        public string Description { get { return m_Description; } }
        public string IconResource { get { return m_IconResource; } }
        public bool UseNotification { get { return m_UseNotification; } }

        /// <summary>
        /// Key is PREFIX plus 32 uppercase hex digits of the MD5 of URL followed by destination, so
        /// the same pair always gives the same key. The temp file sits in the destination's
        /// directory under the key's name; for example, target "/data/app/a.bin" gives
        /// "/data/app/FFDownload_" followed by the hash. Without a destination the temp path stays
        /// empty. Each setter calls this, so URL and target may be set in either order.
        /// </summary>
        private void GeneratePrefKeyAndTempPath()
        {
            m_PrefsKey = PREFIX + MD5String(m_Url + m_Destination);
            if (!string.IsNullOrEmpty(m_Destination))
            {
                m_TmpPath = Path.Combine(Path.GetDirectoryName(m_Destination), m_PrefsKey);
            }
        }

        public DownloadRequest SetURL(string lUrl)
        {
            m_Url = lUrl;
            GeneratePrefKeyAndTempPath();
            return this;
        }

        public DownloadRequest SetTargetFile(string lFilePath)
        {
            m_Destination = lFilePath;
            GeneratePrefKeyAndTempPath();
            return this;
        }

        public DownloadRequest SetNotificationOnComplete(bool lUseNotification, string lIconResourceName="")
        {
            m_UseNotification = lUseNotification;
            m_IconResource = lIconResourceName;
            return this;
        }

        public DownloadRequest SetNotificationBarData(string lTitle, string lDescription)
        {
            m_Title = lTitle;
            m_Description = lDescription;
            return this;
        }
    }

    private AndroidJavaObject m_Downloader;
    private DownloadRequest m_RequestData;

    private static bool m_VerboseLogging = false;
    private static int m_StatusInterval = 1000;

    /// <summary>
    /// The setter also pushes the value into the plugin's static TIMER_INTERVAL field. The getter
    /// returns only the cached value, which starts at 1000 and is not read back from the plugin.
    /// </summary>
    public static int StatusInterval
    {
        get { return m_StatusInterval; }
        set
        {
            m_StatusInterval = value;
            using(var lPluginClass = new AndroidJavaClass("com.brivaro.downloader.FFDownloader"))
            {
                lPluginClass.SetStatic("TIMER_INTERVAL", m_StatusInterval);
            }
        }
    }

    public static bool VerboseLogging
    {
        get { return m_VerboseLogging; }
        set
        {
            m_VerboseLogging = value;
            using (var lPluginClass = new AndroidJavaClass("com.brivaro.downloader.FFDownloader"))
            {
                lPluginClass.SetStatic("VERBOSE_LOGGING", m_VerboseLogging);
            }
        }
    }

    /// <summary>
    /// Requires a Destination containing '/': the directory is everything before the last one, and
    /// Substring throws if there is none. Returns false without touching plugin objects when the
    /// device reports no download manager. Otherwise any previous native downloader is disposed and
    /// replaced, so one FFDownloader tracks only its latest request.
    /// </summary>
    public bool Download(DownloadRequest lRequest)
    {
        bool lSuccess = false;
        m_RequestData = lRequest;

        string lFileDir = m_RequestData.Destination.Substring(0, m_RequestData.Destination.LastIndexOf('/'));
        Debug.Log("Checking for directory exists: " + lFileDir);

        if (!System.IO.Directory.Exists(lFileDir))
        {
            Debug.Log("Directory does not exist, creating it now.");
            System.IO.Directory.CreateDirectory(lFileDir);
        }

        using (var lPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (var lActivity = lPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var lPluginClass = new AndroidJavaClass("com.brivaro.downloader.FFDownloader"))
            {
                var lUseDownloadManager = lPluginClass.CallStatic<bool>("IsDownloadManagerAvailable", lActivity);
                if (lUseDownloadManager)
                {
                    if (m_Downloader != null)
                    {
                        m_Downloader.Dispose();
                    }
                    m_Downloader = new AndroidJavaObject("com.brivaro.downloader.FFDownloader", lActivity);

                    // An ID saved by an earlier Download of the same URL and target is handed to
                    // the plugin, with "-1" when none is saved; a stored value that is not a
                    // number makes Convert.ToInt64 throw.
                    string lPossibleID = PlayerPrefs.GetString(m_RequestData.PrefsKey, "-1");
                    long lNativeDownloadID = Convert.ToInt64(lPossibleID);

                    lSuccess = m_Downloader.Call<bool>("Download", new object[]{ 
                        m_RequestData.URL, 
                        m_RequestData.TempPath, 
                        m_RequestData.Title, 
                        m_RequestData.Description, 
                        m_RequestData.UseNotification, 
                        m_RequestData.IconResource,
                        lNativeDownloadID
                    });

                    if (lSuccess)
                    {
                        // The ID is read back from the new native object after the call, so the
                        // next Download with the same URL and target passes it in.
                        PlayerPrefs.SetString(m_RequestData.PrefsKey, NativeDownloadID.ToString());
                        PlayerPrefs.Save();
                    }
                }
            }
        }

        return lSuccess;
    }

    /// <summary>
    /// Reading this property has side effects: a failed result removes the saved ID, and a
    /// successful one removes it and moves the temp file to the destination. Repeat reads after
    /// success find no temp file and move nothing. Before any Download has created a native object,
    /// it returns STATUS_UNKNOWN.
    /// </summary>
    public DownloadStatus Status
    {
        get {
            if (m_Downloader == null) return DownloadStatus.STATUS_UNKNOWN;
            DownloadStatus lCurrentStatus = (DownloadStatus)Enum.Parse(typeof(DownloadStatus), m_Downloader.Call<string>("DownloadStatus"));
            
            if (lCurrentStatus == DownloadStatus.STATUS_FAILED)
            {
                _ClearPrefKey();
            }
            else if (lCurrentStatus == DownloadStatus.STATUS_SUCCESSFUL)
            {
                _ClearPrefKey();
                _MoveFromTemp();
            }

            return lCurrentStatus;
        }
    }

    public float Progress
    {
        // Returns 0 before Download has created a native object, just as Error returns -1 then.
        get { return m_Downloader == null ? 0 : m_Downloader.Call<float>("GetProgress"); }
    }

    public int Error
    {
        get { return m_Downloader == null ? -1 : m_Downloader.Call<int>("ErrorCode"); }
    }

    /// <summary>
    /// Static and independent of any request, so it can be called without a prior Download.
    /// </summary>
    public static void ClearNotifications()
    {
        using(var lPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            var lActivity = lPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            using (var lPluginClass = new AndroidJavaClass("com.brivaro.downloader.FFDownloader"))
            {
                lPluginClass.CallStatic("ClearNotifications", lActivity);
            }
        }
    }

    private long NativeDownloadID
    {
        get{ return m_Downloader == null ? -1 : m_Downloader.Call<long>("GetDownloadID"); }
    }

    /// <summary>
    /// Encodes the text as UTF-16 little-endian, exactly two bytes per char, which is why the
    /// buffer is Length * 2. Each of the 16 hash bytes becomes two uppercase hex digits.
    /// </summary>
    private static string MD5String(string lInput)
    {
        Encoder lEncoder = Encoding.Unicode.GetEncoder();
        byte[] lUtf8Buf = new byte[lInput.Length * 2];
        lEncoder.GetBytes(lInput.ToCharArray(), 0, lInput.Length, lUtf8Buf, 0, true);
        
        MD5CryptoServiceProvider lMd5Hasher = new MD5CryptoServiceProvider();
        byte[] lHashRaw = lMd5Hasher.ComputeHash(lUtf8Buf);
        
        StringBuilder lSB = new StringBuilder();
        for (int i = 0; i < lHashRaw.Length; i++)
        {
            lSB.Append(lHashRaw[i].ToString("X2"));
        }
        return lSB.ToString();
    }

    /// <summary>
    /// Deletes and saves only when the key exists, so repeated Status reads after the first clear
    /// write nothing.
    /// </summary>
    private void _ClearPrefKey()
    {
        if (PlayerPrefs.HasKey(m_RequestData.PrefsKey))
        {
            if (m_VerboseLogging)
            {
                Debug.Log("Removing download prefs key: " + m_RequestData.PrefsKey);
            }
            PlayerPrefs.DeleteKey(m_RequestData.PrefsKey);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// An existing destination file is deleted first because File.Move does not overwrite. Nothing
    /// happens when the temp file is missing.
    /// </summary>
    private void _MoveFromTemp()
    {
        if (System.IO.File.Exists(m_RequestData.TempPath))
        {
            if (m_VerboseLogging)
            {
                Debug.Log("Moving from temp to target file: " + m_RequestData.Destination);
            }
            if (File.Exists(m_RequestData.Destination))
            {
                File.Delete(m_RequestData.Destination);
            }
            File.Move(m_RequestData.TempPath, m_RequestData.Destination);
            File.Delete(m_RequestData.TempPath);
        }
    }
}
