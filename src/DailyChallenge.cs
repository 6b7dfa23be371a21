/*
 * Shows the daily challenge screen: three token icons, one tile per day with its localised name
 * and prize, and a countdown to the next daily reset. Every enable refreshes the display and
 * restarts the countdown coroutine, which runs until the menu is disabled. The reset time comes
 * from the static anchor that InitDailyCheck loads from the user's data, so InitDailyCheck must
 * run before the countdown reflects the user's current day.
 */
using System;
using System.Collections;
using UnityEngine;

public class DailyChallenge : FadeableMenu<DailyChallenge> 
{
	public enum TokenType 
	{
		Rit,
		Rat,
		Rut
	}
	[SerializeField] private DailyChallengeDisplay[] m_DailyChallengeTiles;
	[SerializeField] private DailyTokenDisplay m_RitToken = null;
	[SerializeField] private DailyTokenDisplay m_RatToken = null;
	[SerializeField] private DailyTokenDisplay m_RutToken = null;
	[SerializeField] private UILabel 			m_TimeLabel;
	[SerializeField] private UIGrid 			m_DailyGrid;

	private static DateTime m_CurrentTimeAnchor;
	private static bool m_SelsavanSet = false;
	
	void OnEnable()
	{
		RefreshDisplay();
	}
	
	void OnDisable()
	{
		StopCoroutine("_Tick");
	}
	
	public void RefreshDisplay()
	{
		m_RitToken.SetDisplay(TokenType.Rit, SingletonMonoBehaviour<User>.Instance.HasCollectedToken(TokenType.Rit));
		m_RatToken.SetDisplay(TokenType.Rat, SingletonMonoBehaviour<User>.Instance.HasCollectedToken(TokenType.Rat));
		m_RutToken.SetDisplay(TokenType.Rut, SingletonMonoBehaviour<User>.Instance.HasCollectedToken(TokenType.Rut));
		
		for (int i = 0; i < m_DailyChallengeTiles.Length; i++)
		{
			// Tile keys are numbered from 1, while DidCompleteDaily takes the zero-based index.
			// Tile 0 therefore uses daily_challenge_day1 and daily_challenge_prize1 together with
			// completion index 0.
			string lChallengeName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("daily_challenge_day" + (i + 1).ToString());
			string lChallengeReward = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("daily_challenge_prize" + (i + 1).ToString());
			m_DailyChallengeTiles[i].SetDisplay(lChallengeName, lChallengeReward, SingletonMonoBehaviour<User>.Instance.DidCompleteDaily(i));
		}

		
		// Stopping first keeps a single countdown running when RefreshDisplay is called while the
		// menu is already enabled.
		StopCoroutine("_Tick");
		StartCoroutine("_Tick");
	}
	
	public static void InitDailyCheck()
	{
		m_CurrentTimeAnchor = SingletonMonoBehaviour<User>.Instance.GetCurrentDailyStartPoint();
		if (!m_SelsavanSet)
		{
			m_SelsavanSet = true;
		}
	}
	
	
	IEnumerator _Tick()
	{
		while (true)
		{
			// The reset falls at the midnight after the anchor.
			System.TimeSpan lRemaining = m_CurrentTimeAnchor.Date.AddDays(1) - DateTime.Now;
			// Each part is zero-padded to two digits, so 2 h 5 min 9 s remaining shows as
			// 02:05:09.
			string lHours 	= (lRemaining.Hours < 10)		? "0" + lRemaining.Hours : lRemaining.Hours.ToString();
			string lMins 	= (lRemaining.Minutes < 10) 	? "0" + lRemaining.Minutes : lRemaining.Minutes.ToString();
			string lSecs 	= (lRemaining.Seconds < 10) 	? "0" + lRemaining.Seconds : lRemaining.Seconds.ToString();
			
			m_TimeLabel.text = lHours + ":" + lMins + ":" + lSecs;
			
			// The label is rebuilt every half second, which is often enough to keep the seconds
			// display current.
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	private static void UnlockRit()
	{
		SingletonMonoBehaviour<User>.Instance.CollectDailyToken(TokenType.Rit);
	}
	
	private static void UnlockRat()
	{
		SingletonMonoBehaviour<User>.Instance.CollectDailyToken(TokenType.Rat);
	}
	
	private static void UnlockRut()
	{
		SingletonMonoBehaviour<User>.Instance.CollectDailyToken(TokenType.Rut);
	}
	
	private static void ResetDaily()
	{
		SingletonMonoBehaviour<User>.Instance.ResetDaily(true);
	}
}
