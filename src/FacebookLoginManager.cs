using System;
using UnityEngine;

/// <summary>
/// Facebook login and logout; a login hands the Facebook user id to AnonymousIdentifierManager as
/// the player's identifier, a logout gives the player a fresh anonymous one.
/// </summary>
public class FacebookLoginManager : SingletonMonoBehaviour<FacebookLoginManager>
{
	private const string HAS_EVER_CONNECTED = "FacebookHasEverConnected";

	public bool HasEverConnected
	{
		get { return PlayerPrefs.GetInt(HAS_EVER_CONNECTED, 0) == 1; }
	}

	public void Login(Action<bool, string> lCallback)
	{
		FB.Login("public_profile,user_friends", delegate(FBResult lResult)
		{
			if (!FB.IsLoggedIn)
			{
				lCallback(false, string.IsNullOrEmpty(lResult.Error) ? "Facebook login cancelled" : lResult.Error);
				return;
			}
			PlayerPrefs.SetInt(HAS_EVER_CONNECTED, 1);
			PlayerPrefs.Save();
			AnonymousIdentifierManager.OnSocialNetworkLogin(FB.UserId, delegate() { lCallback(true, null); });
		});
	}

	public void Logout()
	{
		// The settings toggle reports "off" each time Settings opens while logged out; that keeps the identifier.
		if (!FB.IsLoggedIn)
		{
			return;
		}
		FB.Logout();
		AnonymousIdentifierManager.OnSocialNetworkLogout();
	}
}
