/*
 * Plays the death scene that matches how and where the run ended, then hands over to the game-over
 * or wheel-of-fortune panel. On enable it reads the death type and scene type from
 * DeathSceneController, activates one death animation object and shows one background through
 * ShowBG. ShowBG remembers that background for the knocker backgrounds. ShowWallDeath swaps the
 * cart animation for the wall one behind a fade. The static Hide deactivates every animation
 * object and picks the next panel.
 */
using UnityEngine;

public class DeathPanel : SingletonMonoBehaviour<DeathPanel>
{
    public GameObject TrainDeath;
    public GameObject FlyDeath;
    public GameObject CartDeath;
    public GameObject WallDeath;
    public GameObject ThirstDeath;
    public GameObject DizzyDeath;
    public GameObject MammutDeath;

    public GameObject[] Backgrounds;
    public GameObject[] KnockerBackgrounds;
    /// <summary>
    /// Each value's position is the index of its object in Backgrounds and KnockerBackgrounds:
    /// BlueSky is 0 up to Sunset at 5, and __COUNT__ is 6, the number of real backgrounds.
    /// </summary>
    public enum BGs
    {
        BlueSky,
        Rocks,
        Ice,
        Grass,
        DarkRocks,
        Sunset,

        __COUNT__
    }
	
	[SerializeField] private KnockCallbacks m_Knocker;
    /// <summary>
    /// The last background passed to ShowBG, reused by ShowCurrentKnockerBG.
    /// </summary>
    private BGs _currentBG;

    void OnEnable()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.CutMusic();

        // A train death in the jungle shows DizzyDeath on grass, and on surf it shows FlyDeath at
        // sunset. Cave, ice and desert show TrainDeath on their own backgrounds. Any other scene
        // turns on no animation or background.
        if (DeathSceneController.Instance.deathType == DeathType.train)
        {
            if (DeathSceneController.Instance.sceneType == SceneType.jungle)
            {
                DizzyDeath.SetActive(true);
                ShowBG(BGs.Grass);
            }
            else if(DeathSceneController.Instance.sceneType == SceneType.cave)
            {
                TrainDeath.SetActive(true);
                ShowBG(BGs.DarkRocks);
            }
            else if (DeathSceneController.Instance.sceneType == SceneType.ice)
            {
                TrainDeath.SetActive(true);
                ShowBG(BGs.Ice);
            }
			else if (DeathSceneController.Instance.sceneType == SceneType.desert)
			{
				TrainDeath.SetActive(true);
				ShowBG(BGs.BlueSky);
			}
			else if (DeathSceneController.Instance.sceneType == SceneType.surf)
            {
                FlyDeath.SetActive(true);
                ShowBG(BGs.Sunset);
            }
        }
        else if (DeathSceneController.Instance.deathType == DeathType.wall)
        {
            // The wall, energy and fallback branches share one background rule: cave gets dark
            // rocks, ice gets ice, surf gets sunset, and every other scene gets blue sky.
            CartDeath.SetActive(true);
            if (DeathSceneController.Instance.sceneType == SceneType.cave)
            {
                ShowBG(BGs.DarkRocks);
            }
            else if (DeathSceneController.Instance.sceneType == SceneType.ice)
            {
                ShowBG(BGs.Ice);
            }
            else if (DeathSceneController.Instance.sceneType == SceneType.surf)
            {
                ShowBG(BGs.Sunset);
            }
            else
            {
                ShowBG(BGs.BlueSky);
            }
        }
        else if (DeathSceneController.Instance.deathType == DeathType.energy)
        {
            ThirstDeath.SetActive(true);
            if (DeathSceneController.Instance.sceneType == SceneType.cave)
            {
                ShowBG(BGs.DarkRocks);
            }
            else if (DeathSceneController.Instance.sceneType == SceneType.ice)
            {
                ShowBG(BGs.Ice);
            }
            else if (DeathSceneController.Instance.sceneType == SceneType.surf)
            {
                ShowBG(BGs.Sunset);
            }
            else
            {
                ShowBG(BGs.BlueSky);
            }
        }
        else if (DeathSceneController.Instance.deathType == DeathType.mamoth)
        {
            // Mammoth deaths always use the ice background, whatever the scene.
            MammutDeath.SetActive(true);
            ShowBG(BGs.Ice);
        }
        else
        {
            // Every death type not matched above plays the fly animation.
            FlyDeath.SetActive(true);
            if (DeathSceneController.Instance.sceneType == SceneType.cave)
            {
                ShowBG(BGs.DarkRocks);
            }
            else if (DeathSceneController.Instance.sceneType == SceneType.ice)
            {
                ShowBG(BGs.Ice);
            }
            else if (DeathSceneController.Instance.sceneType == SceneType.surf)
            {
                ShowBG(BGs.Sunset);
            }
            else
            {
                ShowBG(BGs.BlueSky);
            }
        }
    }
	
    public void ShowWallDeath()
    {
		// The swap happens in the fade-in callback while the screen is covered. Unlike OnEnable,
		// scenes other than jungle, ice and cave fall back to the Rocks background here, not blue
		// sky.
		UIController.Instance.TriggerFadeIn(()=>{
			CartDeath.SetActive(false);
			WallDeath.SetActive(true);
			if (DeathSceneController.Instance.sceneType == SceneType.jungle)
			{
				ShowBG(BGs.Grass);
			}
			else if (DeathSceneController.Instance.sceneType == SceneType.ice)
			{
				ShowBG(BGs.Ice);
			}
			else if (DeathSceneController.Instance.sceneType == SceneType.cave)
			{
				ShowBG(BGs.DarkRocks);
			}
			else
			{
				ShowBG(BGs.Rocks);
			}
			UIController.Instance.TriggerFadeOut();
		}, true);
    }

    public void ShowBG(BGs BG)
    {
        _currentBG = BG;
        // Exactly one background stays active: for BG = Ice (2), only Backgrounds[2] is turned on
        // and all the others are turned off.
        for (int i = 0; i < Backgrounds.Length; i++)
        {
            if (i == (int)BG)
            {
                Backgrounds[i].SetActive(true);
            }
            else
            {
                Backgrounds[i].SetActive(false);
            }
        }
    }

    public void ShowKnockerBG(BGs BG)
    {
        for (int i = 0; i < Backgrounds.Length; i++)
        {
            if (i == (int)BG)
            {
                KnockerBackgrounds[i].SetActive(true);
            }
            else
            {
                KnockerBackgrounds[i].SetActive(false);
            }
        }
    }

	public void ShowCurrentKnockerBG()
    {
        ShowKnockerBG(_currentBG);
    }

    /// <summary>
    /// OnEnable only turns objects on, so switching off all seven here lets the next death start
    /// from a blank panel.
    /// </summary>
    public static void Hide()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.CutAllCues();
        
        SingletonMonoBehaviour<DeathPanel>.Instance.FlyDeath.SetActive(false);
        SingletonMonoBehaviour<DeathPanel>.Instance.TrainDeath.SetActive(false);
        SingletonMonoBehaviour<DeathPanel>.Instance.CartDeath.SetActive(false);
        SingletonMonoBehaviour<DeathPanel>.Instance.WallDeath.SetActive(false);
        SingletonMonoBehaviour<DeathPanel>.Instance.ThirstDeath.SetActive(false);
        SingletonMonoBehaviour<DeathPanel>.Instance.DizzyDeath.SetActive(false);
        SingletonMonoBehaviour<DeathPanel>.Instance.MammutDeath.SetActive(false);
        
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySceneMusic("Menu");
        SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("DeathKnocker", false);
        SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("DeathAnimPanel", false);
        SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("DeathAnimClicker", false);

        // With no wheel of fortune tokens left, the game-over panel follows; with one or more, the
        // wheel is shown instead.
        if (SingletonMonoBehaviour<User>.Instance.NumWheelOfFortuneTokens == 0)
        {
            SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("GameOverPanel", true);
        }
        else
        {
            SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("WheelOfFortune", true);
        }
    }

}
