/*
 * Plays death-scene audio cues and screen transitions, with a voice line that depends on the
 * player's character. OnEnable sets the animation to play only once and calls SetCharacter with
 * the user's character. SetCharacter also swaps the material texture and stores a male flag.
 * PlayWooah and PlayCrash read that flag, and ShowKnock hands the screen over to the knocker panel
 * after a fade to black.
 */
using UnityEngine;

public class DeathAnim : MonoBehaviour
{
	[SerializeField]
	private Material _Material;
	private bool _male;

	void OnEnable()
	{
		GetComponent<Animation>().wrapMode = WrapMode.Once;
		SetCharacter(User.Instance.GetCharacterEnum());
	}

	public void PlayMammoth()
	{
		AudioManager.Instance.PlayCue(AudioCueName.mammoth_incoming);
	}

	public void PlayDizzy()
	{
		AudioManager.Instance.PlayCue(AudioCueName.speak_dizzy);
	}

	public void PlayWooah()
	{
		// Uses the male line unless SetCharacter cleared the flag for this character.
		if(_male)
		{
			AudioManager.Instance.PlayCue(AudioCueName.speak_death_flying);
		}
		else
		{
			AudioManager.Instance.PlayCue(AudioCueName.speak_death_flying_hugoline);
		}
	}

	public void PlayCrash()
	{
		AudioManager.Instance.PlayCue(AudioCueName.wheelie);
		PlayWooah();
	}

	public void PlayExplosion()
	{
		AudioManager.Instance.PlayCue(AudioCueName.explosion);
	}

	public void PlayBreathe()
	{
		AudioManager.Instance.PlayCue(AudioCueName.Miderel_out_of_breath);
	}

	public void PlayEmpty()
	{
		AudioManager.Instance.PlayCue(AudioCueName.empty_flask);
	}

	public void PlayMoth()
	{
		AudioManager.Instance.PlayCue(AudioCueName.moth);
	}

	public void ShowWallHit()
	{
		DeathPanel.Instance.ShowWallDeath();
	}

	public void ShowKnock()
	{
		// The panel swap runs inside the fade-in callback, so it happens while the screen is fully
		// black. This object is switched off before the fade back out starts.
		FullScreenFade.Instance.FadeInBlack(()=>
		                                    {
												gameObject.SetActive(false);
												DeathPanel.Instance.ShowCurrentKnockerBG();
												FullScreenFade.Instance.FadeOutBlack(null, true);
												UIController.Instance.DisplayPanel("DeathAnimPanel", false);
												UIController.Instance.DisplayPanel("DeathKnocker");
											}, true);
	}

	public void SetCharacter(CharacterEnum character)
	{
		// The texture is assigned on every call, whatever the character.
		_Material.mainTexture = KnockCallbacks.KnockCharacterTexture;

		// Only hugoline, ninja and aloha clear the flag. Every other value, including ones not
		// listed, falls to the male branch.
		switch(character)
		{
			case CharacterEnum.hugoline:
			case CharacterEnum.ninja:
			case CharacterEnum.aloha:
				_male = false;
				break;
			default:
				_male = true;
				break;
		}
	}
}
