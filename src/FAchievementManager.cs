/*
 * Signs the player in to the platform social service, then reports achievement progress worked out
 * from counters kept in the User settings. Init stores a one-shot callback and starts
 * authentication. OnAuthCB records the login state, loads the platform achievements and fires that
 * callback. The CheckForNewCompletion and CompleteChallenge methods turn each configured counter
 * into a percentage and report it. Reporting, showing screens and posting scores do nothing until
 * a login has succeeded.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using GooglePlayGames;

public class FAchievementManager : SingletonMonoBehaviour<FAchievementManager>
{
    /// <summary>
    /// Inspector-configured achievement that links a stored counter and its target to a platform
    /// achievement identifier.
    /// </summary>
    [Serializable]
    public class FAchievement
    {
        [SerializeField]
        private string m_Name = string.Empty;
        [SerializeField]
        private string m_IosID = string.Empty;
        [SerializeField]
        private string m_AndroidID = string.Empty;
        [SerializeField]
        private string m_CounterName;
        [SerializeField]
        private int m_CounterTarget;
        [SerializeField]
        private bool m_ProgressiveDisplay;

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// Always returns the Android identifier, whatever the current platform.
        /// </summary>
        public string ID
        {
            get
            {
                return m_AndroidID;
            }
        }

        public string CounterName
        {
            get
            {
                return m_CounterName;
            }
        }

        public int CounterTarget
        {
            get
            {
                return m_CounterTarget;
            }
        }

        public bool ProgressiveDisplay
        {
            get
            {
                return m_ProgressiveDisplay;
            }
        }

        /// <summary>
        /// Returns the counter as a fraction of its target, or 0 when the counter is not stored;
        /// for example, a counter of 30 with a target of 120 gives 0.25.
        /// </summary>
        public float GetProgress()
        {
            float lReturn = 0f;
            int lCount = 0;
            if (SingletonMonoBehaviour<User>.Instance.GetSetting(CounterName, out lReturn))
            {
                // Most counters are saved as ints (IncrementSetting), which read back as 0 as a float.
                if (lReturn == 0f && SingletonMonoBehaviour<User>.Instance.GetSetting(CounterName, out lCount))
                {
                    lReturn = lCount;
                }
                return lReturn / m_CounterTarget;
            }
            return 0f;
        }
    }
    private const string GOOGLE_LEADERBOARD_ID = "YOUR_GOOGLE_LEADERBOARD_ID";
    private const string GAME_CENTER_LEADERBOARD_ID = "YOUR_GAME_CENTER_LEADERBOARD_ID";
    public FAchievement[] m_Achievements;    

    /// <summary>
    /// Set only by OnAuthCB; it gates every platform call in this class.
    /// </summary>
    private bool m_Loggedin;
    /// <summary>
    /// Filled by OnLoadAC after a successful login and stays null before then.
    /// </summary>
    private IAchievement[] m_AchievementList;

    public delegate void AchievmentCallback(bool lResult);
    /// <summary>
    /// Cleared after its first call, so each Init callback fires at most once.
    /// </summary>
    private AchievmentCallback m_Callback;

    /// <summary>
    /// Set to false after a failed sign-in while the network was reachable, which stops later
    /// automatic retries.
    /// </summary>
    private bool m_CanAttemptAuthentication;

    public bool LoggedIn
    {
        get
        {
            return m_Loggedin;
        }
    }
    public override void Awake()
    {
        m_CanAttemptAuthentication = true;
        base.Awake();
    }

    /// <summary>
    /// Stores the callback before authenticating so that OnAuthCB can hand it the result; forceAuth
    /// skips the retry, login and connectivity checks.
    /// </summary>
    public void Init(AchievmentCallback lCallback = null, bool forceAuth = false)
    {
        m_Callback = lCallback;

        Debug.Log("[RAPGLI] FAchievementManager Init");
        AttemptSocialAuthentication(forceAuth);
    }

    private void AttemptSocialAuthentication(bool forceAuth)
    {
        Debug.Log("[RAPGLI] FAchievementManager AttemptSocialAuthentication - " + m_CanAttemptAuthentication);
        // Without forceAuth, tries only when retries are still allowed, the player is not yet
        // logged in and some network is reachable.
        if (forceAuth || (m_CanAttemptAuthentication && !m_Loggedin && Application.internetReachability != NetworkReachability.NotReachable))
        {
            // Activate the Google Play Games platform
            PlayGamesPlatform.Activate();
            Social.localUser.Authenticate(OnAuthCB);
        }
    }

    private void OnAuthCB(bool lResult)
    {
        Debug.Log("[RAPGLI] FAchievementManager OnAuthCB - " + lResult);
        m_Loggedin = lResult;

        if (m_Loggedin)
        {
            Social.LoadAchievements(OnLoadAC);
        }
        else
        {
            // A failure while offline does not block retries, because it may come from having no
            // connection.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                m_CanAttemptAuthentication = false;
            }
        }

        if (m_Callback != null)
        {
            m_Callback(lResult);
            m_Callback = null;
        }

        // Written whether the sign-in succeeded or failed.
        SingletonMonoBehaviour<User>.Instance.SetSetting("GooglePlay", true);

        DebugLog(string.Format("Got Login Response: {0}", lResult.ToString()));
    }

    public void OnLoadAC (IAchievement[] achievements)
    {
        m_AchievementList = achievements;

        DebugLog(string.Format("Loaded Achievements: {0}", achievements.Length.ToString()));
    }


    /// <summary>
    /// Reports the achievement as fully complete (100 percent); the name is matched against
    /// configured names, not platform IDs.
    /// </summary>
    public void CompleteChallenge(string lChallenge)
    {
        if (m_Loggedin && !string.IsNullOrEmpty(lChallenge))
        {
            DebugLog(lChallenge);
            FAchievement lAchievement = GetAchievement(lChallenge);
            Social.ReportProgress(lAchievement.ID, 100.0f, OnUnlockAC);
        }
    }

    public void CompleteChallenge(string lChallenge, float lZeroToOneProgress)
    {
        Debug.Log("Logged in (" + m_Loggedin + ") Complete challenge called for challenge: " + lChallenge + " with progress: " + lZeroToOneProgress);
        if (m_Loggedin && !string.IsNullOrEmpty(lChallenge))
        {
            FAchievement lAchievement = GetAchievement(lChallenge);
            // Converts the 0 to 1 fraction into the percentage the platform expects, so 0.25
            // becomes 25.
            double lHundredPercent = 100f * lZeroToOneProgress;
            Social.ReportProgress(lAchievement.ID, lHundredPercent, OnUnlockAC);
        }
    }

    /// <summary>
    /// Matches on the platform achievement id in the loaded list and needs OnLoadAC to have run;
    /// returns null when nothing matches.
    /// </summary>
    private IAchievement GetIAchievement(string lChallenge)
    {
        for (int i = 0; i < m_AchievementList.Length; ++i)
        {
            if (m_AchievementList[i].id == lChallenge)
            {
                return m_AchievementList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on the configured Name and returns the first match, or null.
    /// </summary>
    public FAchievement GetAchievement(string lChallenge)
    {
        for (int i = 0; i < m_Achievements.Length; ++i)
        {
            if (m_Achievements[i].Name == lChallenge)
            {
                return m_Achievements[i];
            }
        }
        return null;
    }

    public void OnUnlockAC(bool lResult)
    {
        DebugLog(string.Format("OnUnlockAC {0}", lResult.ToString()));
    }

    public void ShowAchievements()
    {
        if (m_Loggedin)
        {
            // Pushes the progress from the stored counters first, so the screen opens with current
            // values.
            CheckForNewCompletion();
            Social.ShowAchievementsUI();
        }
    }

    public void PostLeaderboardScore(int lScore)
    {
        if(m_Loggedin)
        {
            Social.ReportScore(lScore,GOOGLE_LEADERBOARD_ID,(bool success) =>
            {
                Debug.LogWarning("Score Post Success? " + success);
            });
        }
    }

    public void ShowLeaderboards()
    {
        if (m_Loggedin)
        {
            Social.ShowLeaderboardUI();
        }
    }

    /// <summary>
    /// Falls back to "Guest" when no player is signed in.
    /// </summary>
    public string GetName()
    {
        if(m_Loggedin)
        {
            return Social.localUser.userName;
        }
        return "Guest";
    }

    /// <summary>
    /// A null or empty name checks every configured achievement; otherwise every achievement with
    /// that exact name is checked.
    /// </summary>
    public void CheckForNewCompletion(string lAcheivement = null)
    {
        for (int i = 0; i < m_Achievements.Length; ++i)
        {
            if (string.IsNullOrEmpty(lAcheivement) || m_Achievements[i].Name.Equals(lAcheivement))
            {
                CheckForNewCompletion(m_Achievements[i]);
            }
        }
    }

    public void CheckForNewCompletion(FAchievement lAcheivment)
    {
        float lProgress = lAcheivment.GetProgress();
        Debug.Log("Checking for completion of achievement: " + lAcheivment.Name + ", calculated progress = " + lProgress);
        // Progressive achievements report their raw fraction on every check, which can go above 1
        // (a fraction of 1.5 reports 150).
        if (lAcheivment.ProgressiveDisplay)
        {
            CompleteChallenge(lAcheivment.Name, lProgress);
        }
        else if (lProgress >= 1f)
        {
            CompleteChallenge(lAcheivment.Name, 1f);
        }
    }

    public void DebugLog(string lLog)
    {
        SelsaVan.Log(string.Format("[Achievment]{0}", lLog));
    }
}
