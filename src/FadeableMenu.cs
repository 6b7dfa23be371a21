/*
 * Base class for menus that switch in and out behind a full-screen fade, each shown as a
 * UIController panel named after its GameObject. Show records the panel to return to and swaps
 * panels in the fade-in callback. BackPressed, also triggered by Escape, runs the OnBackPressed
 * hook and then returns to that panel, or quits if none was recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FadeableMenu<T> : SingletonMonoBehaviour<T> where T: class
{
	/// <summary>
	/// Subclasses can override this to hide a second panel on the way out; by default it is the
	/// GameObject name, which is hidden anyway.
	/// </summary>
	protected virtual string MenuName
	{
		get { return name; }
	}
	
	protected string m_ReturnMenu;
	
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackPressed();
		}
	}

	
	public void Show(string lReturnTo)
	{
		m_ReturnMenu = lReturnTo;
		UIController.Instance.TriggerFadeIn(_TransitionInCallback, false);
	}
	
	public void BackPressed()
	{
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		OnBackPressed();
		UIController.Instance.TriggerFadeIn(_TransitionOutCallback, false);
	}
	
	public void FreeGoldPressed()
	{
		Dictionary<string, string> lDict = new Dictionary<string, string>();
		lDict.Add("MenuName", name);
		MetricsManager.LogEventWithParameters("Free Gold Pressed", lDict);
		MetricsManager.LogGoogleEvent("Free Gold", "Pressed", 1);
		AudioManager.Instance.PlayCue(AudioCueName.menu_select);
		Debug.Log("Pressed Tapjoy Button");
        SingletonMonoBehaviour<MiderelAdverts>.Instance.DisplayAdvert(MiderelAdverts.AdSector.OFFERWALL, null);
	}

	private void _TransitionInCallback()
	{
		UIController.Instance.DisplayPanel(m_ReturnMenu, false);
		UIController.Instance.DisplayPanel(name, true);
		UIController.Instance.TriggerFadeOut(null, false);
	}
	
	private void _TransitionOutCallback()
	{
		UIController.Instance.DisplayPanel(name, false);
		
		if (!MenuName.Equals(name))
		{
			UIController.Instance.DisplayPanel(MenuName, false);
		}
		
		// The return target is used once and cleared below, so Show or OverrideReturnMenu must set
		// it again before the next back press, otherwise that press quits.
		if (string.IsNullOrEmpty(m_ReturnMenu))
		{
			Application.Quit();
		}
		else 
		{
			UIController.Instance.DisplayPanel(m_ReturnMenu, true);
			if (m_ReturnMenu.Equals("MainMenu", StringComparison.OrdinalIgnoreCase))
			{
				// Returning to the main menu looks it up by name after the fade out and calls its
				// PostFadeInterstitial.
				UIController.Instance.TriggerFadeOut(()=>{
					GameObject lMainMenu = GameObject.Find("MainMenu");
					if (lMainMenu != null)
					{
						MainMenu lMainMenuScript = lMainMenu.GetComponent<MainMenu>();
						if (lMainMenuScript != null)
						{
							lMainMenuScript.PostFadeInterstitial();
						}
					}
				}, false);
			}
			else
			{
				UIController.Instance.TriggerFadeOut(null, false);
			}
			m_ReturnMenu = null;
		}
	}
	
	public void OverrideReturnMenu(string lNewValue)
	{
		m_ReturnMenu = lNewValue;
	}
	
	protected virtual void OnBackPressed()
	{
	}
}
