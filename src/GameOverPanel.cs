/*
 * Shows the end-of-run results and offers rewarded adverts for gold. Each time it is enabled, it
 * submits the floored player distance to the "Distance" leaderboard and starts a coroutine. That
 * coroutine checks every ten seconds for a coin-offer advert, then asks the player whether to
 * watch it for 100 gold. OnEnable reads the highscore flag last stored by SetScore, so SetScore
 * must run before the panel is enabled for the particles to match the run. The navigation handlers
 * do their panel swaps and game-controller calls inside a fade-in callback, then fade back out.
 */
using System.Collections;
using UnityEngine;
using BrivaRo.Adverts;

public class GameOverPanel : MonoBehaviour 
{
	[SerializeField] UILabel			m_Meters;
	/// <summary>
	/// DoubleCoins parses this label back with int.Parse, so SetScore must be given a plain integer
	/// string for gold.
	/// </summary>
	[SerializeField] UILabel			m_Coins;
	/// <summary>
	/// Enabled on every OnEnable so the coin scale tween plays again each time the panel opens.
	/// </summary>
	[SerializeField] TweenScale			m_CoinScale;
	[SerializeField] UILabel			m_CongratsText;
	[SerializeField] GameObject			m_HighscoreParticles;
	[SerializeField] UIWidget			m_DoubleCoinsButton;

	/// <summary>
	/// Cleared by SetScore and set only by a completed advert in DoubleCoins; it blocks a second
	/// doubling in the same run.
	/// </summary>
	bool m_HasDoubled;
	/// <summary>
	/// Stored by SetScore and read by OnEnable to decide whether the highscore particles show.
	/// </summary>
	bool m_HighScore;

	void OnEnable()
	{
		m_CoinScale.enabled = true;

		// Started by name so OnDisable can stop it by the same name; closing and reopening the
		// panel restarts the ten-second wait from zero.
		StartCoroutine("_DelayedCoinOffer");

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySceneMusic("Menu");

		// DoubleCoins greys this button and disables its collider after a doubling; both are
		// restored here, while SetScore restores only the alpha.
		m_DoubleCoinsButton.alpha = 1f;
		m_DoubleCoinsButton.GetComponent<BoxCollider>().enabled = true;

		EvneDor.Leaderboards.Standard.SubmitScore lSubmit = new EvneDor.Leaderboards.Standard.SubmitScore();
		// The distance is floored, not rounded: a run of 123.9 submits 123.
		lSubmit.Score = Mathf.FloorToInt(SingletonMonoBehaviour<PlayerController>.Instance.distance);
		lSubmit.LeaderboardKey = "Distance";
		// The callback only logs the outcome; a failed submission changes nothing on the panel.
		lSubmit.selnorelRequestCompleteCallback = ((EvneDor.SelnoRelRequest lRequest) => {
			if(lRequest.selnorelError != null)
			{
				Debug.Log("Error posting high-score: " + lRequest.selnorelError.message);
			}
			else
			{
				Debug.Log("High score posted successfully: " + lSubmit.Score);
			}
		});
		SingletonMonoBehaviour<GameController>.Instance.SelnoRelter.Send(lSubmit);

		if(m_HighScore) {
			m_HighscoreParticles.SetActive(true);
		}
		else {
			m_HighscoreParticles.SetActive(false);
		}
	}

	void OnDisable()
	{
		StopCoroutine("_DelayedCoinOffer");
	}

    public void SetScore(string gold, string meters, bool highscore)
    {
		// Resets the one-doubling-per-run guard for the new results.
		m_HasDoubled = false;
		m_DoubleCoinsButton.alpha = 1f;
		
		m_HighScore = highscore;
		
        m_Meters.text = meters;
        m_Coins.text = gold;
		
		if(highscore) {
			m_CongratsText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.newhiscore_text);
		}
		else {
			// Cleared when there is no highscore, so the previous run's congratulation text does
			// not linger.
			m_CongratsText.text = string.Empty;
		}
    }

    public void PressedGameCenter1()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);

        // When already logged in, the achievements show at once; otherwise Init runs and
        // _AcheivementRequest receives its success flag as the callback.
        if(SingletonMonoBehaviour<FAchievementManager>.Instance.LoggedIn)
        {
            _AcheivementRequest(true);
        }
        else
        {
            SingletonMonoBehaviour<FAchievementManager>.Instance.Init(_AcheivementRequest, true);
        }
    }

    private void _AcheivementRequest(bool lSuccess)
    {
        Debug.Log("_AcheivementRequest. lSuccess? " + lSuccess);
        if(lSuccess)
        {
            SingletonMonoBehaviour<FAchievementManager>.Instance.ShowAchievements();
        }
    }

    public void PressedGameCenter2()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);

        // Same login-then-show flow as PressedGameCenter1, but it opens the leaderboards through
        // _LeaderboardRequest.
        if(SingletonMonoBehaviour<FAchievementManager>.Instance.LoggedIn)
        {
            _LeaderboardRequest(true);
        }
        else
        {
            SingletonMonoBehaviour<FAchievementManager>.Instance.Init(_LeaderboardRequest, true);
        }
    }

    private void _LeaderboardRequest(bool lSuccess)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);

        Debug.Log("_LeaderboardRequest. lSuccess? " + lSuccess);
        if(lSuccess)
        {
            SingletonMonoBehaviour<FAchievementManager>.Instance.ShowLeaderboards();
        }
    }

    public void PressedReplay()
    {
		// The run is reset inside the fade-in callback, then inside the texture-load callback. The
		// character texture reloads first, then EndRun runs before StartRun, and the HUD is
		// swapped in before the fade out.
		SingletonMonoBehaviour<UIController>.Instance.TriggerFadeIn( () => {

	        // refreshes the player material if they have changed outfits
	        KnockCallbacks.LoadCharacterTexture( SingletonMonoBehaviour<User>.Instance.GetCharacterEnum(), () => {
				Debug.Log("LoadCharacterTexture callback complete.");

				m_HighscoreParticles.SetActive(false);
				
				
				SingletonMonoBehaviour<GameController>.Instance.EndRun();
				SingletonMonoBehaviour<UIController>.Instance.DisplayPanel( "GameHUD", true );
				SingletonMonoBehaviour<UIController>.Instance.DisplayPanel( "GameOverPanel", false );
				SingletonMonoBehaviour<GameController>.Instance.StartRun();

				SingletonMonoBehaviour<UIController>.Instance.TriggerFadeOut(null, true);

	        });
		},
		true);

		

        // The select cue is requested here, after TriggerFadeIn is called, not inside either
        // callback.
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);
    }

    public void PressedUpgrades()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);

		// Upgrades, Shop and Back share one pattern: hide particles, hide both panels, hand over
		// to GameController, then fade out.
		SingletonMonoBehaviour<UIController>.Instance.TriggerFadeIn( () => {
			m_HighscoreParticles.SetActive(false);
			
			
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel( "GameOverPanel", false );
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel( "GameHUD", false );
			
			SingletonMonoBehaviour<GameController>.Instance.ReturnToUpgradesShop();

			SingletonMonoBehaviour<UIController>.Instance.TriggerFadeOut(null, true);
		},
		true);
    }

    public void PressedShop()
    {
		SingletonMonoBehaviour<UIController>.Instance.TriggerFadeIn( () => {
			m_HighscoreParticles.SetActive(false);
			
			
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel( "GameOverPanel", false );
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel( "GameHUD", false );
			
			SingletonMonoBehaviour<GameController>.Instance.ReturnToTrolleyShop();
			SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);

			SingletonMonoBehaviour<UIController>.Instance.TriggerFadeOut(null, true);
		},
		true);
    }

    public void PressedBack()
    {
		SingletonMonoBehaviour<UIController>.Instance.TriggerFadeIn( () => {
			m_HighscoreParticles.SetActive(false);
			
			
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel( "GameOverPanel", false );
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel( "GameHUD", false );
			
			SingletonMonoBehaviour<GameController>.Instance.ReturnToMainMenu();
			SingletonMonoBehaviour<AudioManager>.Instance.PlayCue(AudioCueName.menu_select);

			SingletonMonoBehaviour<UIController>.Instance.TriggerFadeOut(null, true);
		},
		true);
    }

    /// <summary>
    /// Enabling a TweenScale component is what starts it playing.
    /// </summary>
    public void PlayNextTweenScale(TweenScale tween)
    {
        tween.enabled = true;
    }
	
	/// <summary>
	/// One doubling per run. m_HasDoubled is set only after a Complete ad, so a skipped or failed
	/// ad leaves the button usable.
	/// </summary>
	public void DoubleCoins()
	{
		if(!m_HasDoubled)
		{
			if(SingletonMonoBehaviour<MiderelAdverts>.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.COIN_OFFER))
			{
	        	SingletonMonoBehaviour<MiderelAdverts>.Instance.DisplayAdvert(MiderelAdverts.AdSector.COIN_OFFER, (AdvertDisplayResult lResult)=>{
	            	if(lResult == AdvertDisplayResult.Complete)
	            	{
						m_HasDoubled = true;
					
						// The label still holds the original amount, so it is added again as gold
						// and the label shows double. For example, "40" gives AddGold(40) and the
						// label becomes "80".
						int lNewGoldStart = int.Parse(m_Coins.text);
						SingletonMonoBehaviour<User>.Instance.AddGold(lNewGoldStart);
						m_Coins.text = ((lNewGoldStart) * 2).ToString();
					
						// Greyed out and made unclickable until OnEnable restores it.
						m_DoubleCoinsButton.alpha = 0.5f;
						m_DoubleCoinsButton.GetComponent<BoxCollider>().enabled = false;
	            	}
	        	});
			}
			else
			{
				// Reached only when the button is pressed and no coin-offer advert is ready.
				MessagePopup.ShowMessage("ERROR", "NO VIDEO AVAILABLE", "OK");
			}
		}
	}
	
	IEnumerator _DelayedCoinOffer()
	{
		// wait for the ad to preload
		do
		{
			// The do-while always waits before its first check. An advert ready at 3 seconds is
			// offered at 10 seconds; one ready at 12 seconds is offered at 20.
			yield return new WaitForSeconds(10);
		}
		while(!SingletonMonoBehaviour<MiderelAdverts>.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.COIN_OFFER));
		
		// The player's yes or no is passed to CoinOfferCallback.
		MessagePopup.ShowYesNoMessage(
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.video_title), 
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.video_question),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_yes),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.menu_store_buy_button_no),
			CoinOfferCallback);
	}
	
	/// <summary>
	/// Grants a flat 100 gold, and only when the ad reports Complete.
	/// </summary>
	void CoinOfferCallback(bool lResponse)
	{
		// A "no" does nothing. This reward does not touch m_HasDoubled, so it is separate from
		// DoubleCoins.
		if(lResponse)
		{
	        SingletonMonoBehaviour<MiderelAdverts>.Instance.DisplayAdvert(MiderelAdverts.AdSector.COIN_OFFER, (AdvertDisplayResult lResult)=>{
	            if(lResult == AdvertDisplayResult.Complete)
	            {
					SingletonMonoBehaviour<User>.Instance.AddGold(100);
	            }
	        });
		}
	}
}
