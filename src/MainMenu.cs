/*
 * Drives the title menu. Entering it plays menu music, shows the 3D underlay, refreshes the
 * Facebook reward panel, stamps the first-boot time and pre-requests a cross-promo bundle, and
 * leaving it hides the underlay. Button handlers open sibling panels through UIController by name.
 * The play handler chains a fade, a character texture load and player setup before starting a run.
 * PostFadeInterstitial chooses between a cross-promo popup and an interstitial ad, using counters
 * and timestamps kept in User settings.
 */
using UnityEngine;
using DalraLor;
using System;
using EvneDor.MiderelTrollRace.StoreItems;
using System.Collections;

public class MainMenu : FadeableMenu<MainMenu>
{
#pragma warning disable 0649
	[Header("- Alertable Buttons -")]
	[SerializeField] AlertableButton m_WorldButton;
	[SerializeField] AlertableButton m_CharacterButton;
	[SerializeField] AlertableButton m_UpgradeButton;
	[SerializeField]AlertableButton m_TrollyButton;
	[SerializeField]GameObject m_FacebookExtraPanel;
#pragma warning restore 0649

	/// <summary>
	/// Scene objects are found on first use and then cached; both are looked up only inside
	/// PlayButtonPressed.
	/// </summary>
	Generator m_Generator;
	PlayerController m_PlayerController;
	MainMenuUnderlay m_Underlay;
	UICamera m_UICam;

	void Awake()
	{
		m_UICam  = GameObject.FindObjectOfType<UICamera>();
		// Registers a "Toggle UI" switch with SelsaVan whose callback shows or hides the whole UI
		// camera object; the null check covers FindObjectOfType finding no UICamera.
		SelsaVan.AddToggle(-1, "Toggle UI", true, delegate (bool lToggle)
		{
			if(m_UICam != null)
			{
				m_UICam.gameObject.SetActive(lToggle);
			}
		});

		// Achievement sign-in starts here only with a network connection; without one,
		// AcheivementsPressed starts it later on demand.
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			FAchievementManager.Instance.Init();
		}
	}

	void OnEnable()
	{
		AudioManager.Instance.PlaySceneMusic("Menu");

		if(m_Underlay == null)
		{
			m_Underlay = GameObject.FindObjectOfType<MainMenuUnderlay>();
		}

		if(m_Underlay != null)
		{
			m_Underlay.gameObject.SetActive(true);
		}

		RefreshFacebookOffer();

		// Written once, on the first menu visit, and never overwritten; PostFadeInterstitial
		// measures the cross-promo grace period from it.
		if(!User.Instance.HasSetting("FirstBootTimestamp"))
		{
			User.Instance.SetSetting("FirstBootTimestamp",SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow,false));
		}
			
		// Prefetches the first promo's bundle only when nothing is loading, nothing is ready yet
		// and the promo list is non-empty, so repeat visits don't request it again while one is in
		// flight or waiting.
		if(CrossPromoPopup.Instance != null && !CrossPromoPopup.Instance.IsLoadingbundle && !CrossPromoPopup.Instance.ReadyToShow && CrossPromoPopup.Instance.Promos != null && CrossPromoPopup.Instance.Promos.Count > 0)
		{
			CrossPromoPopup.Instance.RequestBundle(CrossPromoPopup.Instance.Promos[0]);
		}
	}

	void OnDisable()
	{
		if(m_Underlay != null)
		{
			m_Underlay.gameObject.SetActive(false);
		}
	}

	void OnApplicationPause(bool lPaused)
	{
		// Runs when the app resumes, not when it pauses, so a Facebook login finished outside the
		// app is picked up.
		if(!lPaused)
		{
			RefreshFacebookOffer();
		}
	}


	public void PostFadeInterstitial()
	{
		bool lShowingCrossPromo = false;

		if(CrossPromoPopup.Instance != null && CrossPromoPopup.Instance.Promos != null)
		{
			bool lShowCrossPromo = false;
			// Counting mode: every call bumps a stored counter, and a promo is due once the
			// counter reaches the interval. With an interval of 3 the counter reads 1, 2, 3 and
			// the third call qualifies. The counter resets only when a promo is really shown, so
			// if the popup wasn't ready it stays at or above the interval and the next call
			// qualifies again.
			if(CrossPromoPopup.Instance.PromoConfig.FixedVisitInterval > 0)
			{
				int lCount = 0;
				User.Instance.GetSetting("CrossPromoIntervalCount", out lCount);

				lCount++;

				if(lCount >= CrossPromoPopup.Instance.PromoConfig.FixedVisitInterval)
				{
					lShowCrossPromo = true;
				}

				User.Instance.SetSetting("CrossPromoIntervalCount", lCount);
			}
			else
			{
				// Time mode: a promo is due only when more than GracePeriodHours have passed since
				// first boot and more than MinFrequencyHours since the last promo shown.
				long lTimeStamp = 0;
				User.Instance.GetSetting("FirstBootTimestamp", out lTimeStamp);

				TimeSpan lDelta = DateTime.Now - SelnoRelTime.EpochToDateTime(lTimeStamp,true);

				if(lDelta.TotalHours > CrossPromoPopup.Instance.PromoConfig.GracePeriodHours)
				{
					long lLastTriggerStamp = 0;
					User.Instance.GetSetting("CrossPromoTriggerTimestamp", out lLastTriggerStamp);

					lDelta = DateTime.Now - SelnoRelTime.EpochToDateTime(lLastTriggerStamp,true);

					if(lDelta.TotalHours > CrossPromoPopup.Instance.PromoConfig.MinFrequencyHours)
					{
						lShowCrossPromo = true;
					}
				}
			}

			// Both settings are reset only on a real show, which keeps the counter and the timer
			// in step with what the player saw.
			if(lShowCrossPromo && CrossPromoPopup.Instance.ReadyToShow)
			{
				CrossPromoPopup.Instance.Show(null);
				lShowingCrossPromo = true;

				User.Instance.SetSetting("CrossPromoIntervalCount", 0);
				User.Instance.SetSetting("CrossPromoTriggerTimestamp",SelnoRelTime.DateTimeToEpoch(SelnoRelTime.UtcNow,false));
			}
		}

		// The ad is the fallback, so at most one of promo or interstitial appears per call.
		if(!lShowingCrossPromo && MiderelAdverts.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.INTERSTITIAL))
		{	
			MiderelAdverts.Instance.DisplayAdvert(MiderelAdverts.AdSector.INTERSTITIAL);
		}
	}
	
	public void PlayButtonPressed()
	{
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		UIController.Instance.DisplayPanel("Loading", true);

		// Each stage starts in the previous stage's callback: fade in, then character texture
		// load, then player setup, and only then the run, so gameplay never begins before the
		// character is ready.
		UIController.Instance.TriggerFadeIn(new System.Action(()=>{

			KnockCallbacks.LoadCharacterTexture(User.Instance.GetCharacterEnum(), delegate
			{
				Debug.Log("LoadCharacterTexture callback complete.");

				if(m_PlayerController == null)
				{
					m_PlayerController = GameObject.FindObjectOfType<PlayerController>();
				}

				m_PlayerController.SetPlayerCharacter(delegate
				{
					// The crash-detector flag is set before the scene swap, and the check begins
					// only after the loading panel hides.
					WebViewCrashDetector.Instance.setCheckFlag();

					if(m_Generator == null)
					{
						m_Generator = GameObject.FindObjectOfType<Generator>();
					}

					// Both the GameObject and the component are switched on, so the generator runs
					// whichever of the two was off.
					m_Generator.gameObject.SetActive(true);
					m_Generator.enabled = true;
					// Swaps panels by GameObject name: this menu off, the HUD on.
					UIController.Instance.DisplayPanel(gameObject.name, false);
					UIController.Instance.DisplayPanel("GameHUD", true);
					m_PlayerController.enabled = true;
					m_PlayerController.ResetPowerupStack();
					GameController.Instance.StartRun();
					UIController.Instance.TriggerFadeOut(null, true);
					UIController.Instance.DisplayPanel("Loading", false);
					WebViewCrashDetector.Instance.beginCheck();

				});


			});

	}), true);
}

IEnumerator _StartGameMidFade()
{
	yield return new WaitForEndOfFrame();
	yield return new WaitForEndOfFrame();
}

public void ShopsButtonPressed()
{
	AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	UIPanel lPanel = UIController.Instance.GetPanel("Shop");
	// Show receives this menu's GameObject name, the same key used with DisplayPanel for this
	// menu; the other panel buttons below do the same.
	lPanel.GetComponent<CombinedShop>().Show(gameObject.name);
}

public void SettingsButtonPressed()
{
	AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	UIPanel lPanel = UIController.Instance.GetPanel("Settings");
	lPanel.GetComponent<SettingsMenu>().Show(gameObject.name);
}

public void WaterfallPressed()
{
	AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	UIPanel lPanel = UIController.Instance.GetPanel("Waterfall");
	lPanel.GetComponent<WaterfallMenu>().Show(gameObject.name);
}

public void DailyPressed()
{
	AudioManager.Instance.PlayCue(AudioCueName.menu_select);

	UIPanel lPanel = UIController.Instance.GetPanel("DailyChallenge");
	lPanel.GetComponent<DailyChallenge>().Show(gameObject.name);
}

public void LeaderboardsPressed()
{
	AudioManager.Instance.PlayCue(AudioCueName.menu_select);

	UIPanel lPanel = UIController.Instance.GetPanel("Leaderboards");
	lPanel.GetComponent<Leaderboards>().Show(gameObject.name);
}

void _LeaderboardRequest(bool lSuccess)
{
	AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	Debug.Log("_LeaderboardRequest. lSuccess? " + lSuccess);
	if(lSuccess)
	{
		FAchievementManager.Instance.ShowLeaderboards();	
	}
}

public void AcheivementsPressed()
{
	AudioManager.Instance.PlayCue(AudioCueName.menu_select);
	Debug.Log("AcheivementsPressed. Logged in? " + FAchievementManager.Instance.LoggedIn);
	// When already signed in the achievements open at once; otherwise Init signs in first and
	// calls _AcheivementRequest with the result.
	if(FAchievementManager.Instance.LoggedIn)
	{
		_AcheivementRequest(true);
	}
	else
	{
		FAchievementManager.Instance.Init(_AcheivementRequest, true);
	}
}

void _AcheivementRequest(bool lSuccess)
{
	Debug.Log("_AcheivementRequest. lSuccess? " + lSuccess);
	if(lSuccess)
	{
		FAchievementManager.Instance.ShowAchievements();	
	}
}

public void FacebookPressed()
{
	AudioManager.Instance.PlayCue(AudioCueName.menu_select);

	if(FB.IsLoggedIn)
	{
		Application.OpenURL("https://www.facebook.com/examplegamestudio");
	}
	else
	{
		// The offer is refreshed after every login attempt, successful or not, so the extra panel
		// and the reward reflect the final state.
		FacebookLoginManager.Instance.Login(delegate (bool lSuccess, string lError)
		{
			if(!lSuccess)
			{
				Debug.LogError("Error: " + lError);
			}
			RefreshFacebookOffer();
		});
	}
}

void RefreshFacebookOffer()
{
	if(m_FacebookExtraPanel != null)
	{
		// The extra panel stays visible only while the player has never connected.
		m_FacebookExtraPanel.SetActive(!FacebookLoginManager.Instance.HasEverConnected);
	}

	if(FB.IsLoggedIn)
	{
		// One-time reward: the FacebookRewarded setting gates the 3000 gold, so later refreshes
		// while logged in grant nothing more; the achievement check runs after the gold is added.
		bool lRewarded = false;
		User.Instance.GetSetting("FacebookRewarded", out lRewarded);
		if(!lRewarded)
		{
			User.Instance.AddGold(3000);
			FAchievementManager.Instance.CheckForNewCompletion();
			User.Instance.SetSetting("FacebookRewarded", true);
		}
	}

}

}
