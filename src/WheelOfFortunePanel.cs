/*
 * Runs the wheel-of-fortune screen. Pressing the stop button halts the wheel, hides the button,
 * spends one token and lowers the spin counter. When the wheel comes to rest it calls
 * ShowItemReceived, which grants the prize, plays a sound and starts the result label's tween.
 * TweenComplete then restarts the wheel: if spins remain, it re-enables the button after one
 * second; otherwise it hides this panel and shows GameOverPanel. Enabling loads the token count
 * from User and initialises FamilyCam, and disabling hides FamilyCam and the character object if
 * one is set.
 */
using UnityEngine;
using System.Collections;

public class WheelOfFortunePanel : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_Button;

	[SerializeField]
	private UIEventListener m_ButtonListener;

	[SerializeField]
	private Wheel m_Wheel;

	[SerializeField]
	private UILabel m_WotUGotLabel;

	[SerializeField]
	private TweenAlpha m_LabelTween;
	
	[SerializeField]
	private UILabel m_SpinsLabel;

	private int _numSpins;
	private Transform m_Character;

	private void Start() 
	{
		m_ButtonListener.onPress = PressedStopButton;
	}
	
	private void OnEnable()
	{
		SetNumSpins(User.Instance.NumWheelOfFortuneTokens);

		FamilyCam.Instance.Init();
	}
	
	private void OnDisable()
	{
		if (m_Character != null)
		{
			m_Character.gameObject.SetActive(false);
		}

		FamilyCam.Instance.Hide();
	}

	public void SetNumSpins(int num)
	{
		_numSpins = num;
		m_SpinsLabel.text = _numSpins.ToString();
	}

	public void ShowItemReceived(Wheel.WheelItems item)
	{
		string phrase = string.Empty;

		// Every result except Skull counts as a won prize, on top of the item-specific reward
		// below.
		if (item != Wheel.WheelItems.Skull)
		{
			User.Instance.WonWheelOfFortunePrize();
		}
		
		switch (item)
		{
			case Wheel.WheelItems.Battery:
				phrase = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pickup_battery);
				User.Instance.UtilityPurchased(new EvneDor.MiderelTrollRace.StoreItems.Battery { Value = 1 });
				AudioManager.Instance.PlayCue(AudioCueName.spingame_fanfare,false);
				break;
			case Wheel.WheelItems.Helmet:
				phrase = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pickup_helmet);
				User.Instance.UtilityPurchased(new EvneDor.MiderelTrollRace.StoreItems.Helmet { Value = 1 });
				AudioManager.Instance.PlayCue(AudioCueName.spingame_fanfare,false);
				break;
			case Wheel.WheelItems.LgCoin:
				// The localised text's %s placeholder is filled with the amount granted: 750 here,
				// and 200 for SmCoin.
				phrase = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pickup_gold).Replace("%s", "750");
				User.Instance.AddGold(750);
				User.Instance.SetJackpotVictory();
				// Only the large coin prize records a jackpot and checks the "jackpot"
				// achievement.
				FAchievementManager.Instance.CheckForNewCompletion("jackpot");
				AudioManager.Instance.PlayCue(AudioCueName.spingame_fanfare,false);
				break;
			case Wheel.WheelItems.Rocket:
				phrase = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pickup_start_rocket);
				User.Instance.UtilityPurchased(new EvneDor.MiderelTrollRace.StoreItems.StartRocket { Value = 1 });
				AudioManager.Instance.PlayCue(AudioCueName.spingame_fanfare,false);
				break;
			case Wheel.WheelItems.Skull:
				phrase = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pickup_dud);
				AudioManager.Instance.PlayCue(AudioCueName.spingame_dud,false);
				break;
			case Wheel.WheelItems.SmCoin:
				phrase = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pickup_gold).Replace("%s", "200");
				User.Instance.AddGold(200);
				AudioManager.Instance.PlayCue(AudioCueName.spingame_fanfare,false);
				break;
			case Wheel.WheelItems.SuRocket:
				phrase = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pickup_start_super_rocket);
				User.Instance.UtilityPurchased(new EvneDor.MiderelTrollRace.StoreItems.SuperStartRocket { Value = 1 });
				AudioManager.Instance.PlayCue(AudioCueName.spingame_fanfare,false);
				break;
			case Wheel.WheelItems.Token:
				phrase = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.pickup_minigame_token);
				User.Instance.CollectWheelOfFortuneToken();
				// A token prize gives an extra spin, so the counter is re-read from User instead
				// of being incremented locally.
				SetNumSpins(User.Instance.NumWheelOfFortuneTokens);
				AudioManager.Instance.PlayCue(AudioCueName.spingame_fanfare,false);
				break;
		}

		m_WotUGotLabel.text = phrase;
		// Enabling the tween starts the result label's animation, and its end leads to
		// TweenComplete.
		m_LabelTween.enabled = true;
	}
	
	public void PressedStopButton(GameObject go, bool pressed)
	{
		m_Button.SetActive(false);
		m_Wheel.Stop();
		// The local count drops when the stop is pressed, so that TweenComplete sees the remaining
		// spins; for example, 1 becomes 0, and the panel then closes.
		SetNumSpins(_numSpins - 1);
		
		User.Instance.UseWheelOfFortuneToken();
		
		FamilyCam.Instance.SetButtonState(false);
	}

	public void TweenComplete()
	{
		m_LabelTween.enabled = false;
		m_LabelTween.ResetToBeginning();
		
		if (_numSpins > 0)
		{
			m_Wheel.Restart();
			// The wheel spins again straight away, but the stop button comes back only after one
			// second.
			StartCoroutine(_DelayedButtonEnable(1));
		}
		else
		{
			m_Button.SetActive(true);
			FamilyCam.Instance.SetButtonState(true);
			// Restarting before the panel switch leaves the wheel ready to spin the next time the
			// panel opens.
			m_Wheel.Restart();
			UIController.Instance.DisplayPanel("WheelOfFortune", false);
			
			UIController.Instance.DisplayPanel("GameOverPanel", true);
		}
	}
	
	private IEnumerator _DelayedButtonEnable(float lDelay)
	{
		yield return new WaitForSeconds(lDelay);
		
		m_Button.SetActive(true);
		FamilyCam.Instance.SetButtonState(true);
	}
}
