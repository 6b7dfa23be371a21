// Stand-in for the Facebook Unity SDK (FB, its delegates, and Facebook.IFacebook, FBComponentFactory, IOSFacebook): init completes and a login succeeds as the save's stand-in user (made on its first login, kept in PlayerPrefs), on a later frame.
using UnityEngine;
using Facebook;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Error { get; private set; }
}

public static class FB
{
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		SdkLater.Run(() => onInitComplete?.Invoke());
	}

	public static void ActivateApp() { }

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		SdkLater.Run(() => { IsLoggedIn = true; UserId = StandinUser(); callback?.Invoke(new FBResult()); });
	}

	static string StandinUser()
	{
		if (!PlayerPrefs.HasKey("StandinFacebookUser")) PlayerPrefs.SetString("StandinFacebookUser", System.Guid.NewGuid().ToString("N"));
		return PlayerPrefs.GetString("StandinFacebookUser");
	}

	public static void Logout() { IsLoggedIn = false; UserId = null; }

	public abstract class CompiledFacebookLoader : MonoBehaviour
	{
		protected abstract IFacebook fb { get; }
	}
}

namespace Facebook
{
	public interface IFacebook { }

	public class IOSFacebook : MonoBehaviour, IFacebook { }

	public class FBComponentFactory
	{
		public static T GetComponent<T>() where T : MonoBehaviour { return new GameObject("UnityFacebookSDKPlugin").AddComponent<T>(); }
	}
}
