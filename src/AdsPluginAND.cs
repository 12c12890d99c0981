/*
 * Wraps a Java helper object on Android. The first Instance access creates the plugin, reads the
 * current Unity activity, builds the helper from that activity and four app credential strings,
 * and then sends the open request. Every ad call afterwards goes through that helper, which is
 * held in a static field shared by all instances.
 */
using UnityEngine;

public class AdsPluginAND : IAdsPlugin
{
	private static AndroidJavaObject adsHelper = null;

	private bool phOpenRequest;

	private static AdsPluginAND instance;

	private string appID = "YOUR_APP_ID";

	private string appSignature = "YOUR_APP_SIGNATURE";

	private string appSecret = "YOUR_APP_SECRET";

	private string appToken = "YOUR_APP_TOKEN";

	public void AdsPluginInit()
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		UnityEngine.Debug.Log("currentActivity: " + currentActivity.ToString());
		// The constructor arguments go in the order ID, signature, token, secret, which differs
		// from the field order, so the parameter order on the Java side is what counts.
		adsHelper = new AndroidJavaObject("com.ralvavex.battlefriendsintanks.AdvertsHelper", new object[] { currentActivity, appID, appSignature, appToken, appSecret });
		SendPlayHavenOpenRequest();
	}

	public static AdsPluginAND Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("AdsPluginAND").AddComponent<AdsPluginAND>();
				instance.AdsPluginInit();
			}
			return instance;
		}
	}

	public override void ShowAd(string placement)
	{
		ShowChartboostAd(placement);
	}

	public override void ShowMoreApps()
	{
		ShowPlayHavenMoreApps();
	}

	public void ShowPlayHavenAd(string placement)
	{
		adsHelper.CallStatic("showPlayHavenAd", placement);
	}

	public void ShowChartboostAd(string placement)
	{
		adsHelper.Call("showChartboostAd", placement);
	}

	public void ShowChartboostMoreApps()
	{
		adsHelper.Call("showChartboostMoreApps");
	}

	public void StopShowingAds()
	{
		adsHelper.Call("stopShowingAd");
	}

	public void ShowPlayHavenMoreApps()
	{
		adsHelper.CallStatic("showPlayHavenMoreGames");
	}

	public void SendPlayHavenOpenRequest()
	{
		// The phOpenRequest flag makes each instance send the open request only once.
		if (!phOpenRequest)
		{
			adsHelper.CallStatic("sendPlayHavenOpenRequest");
			phOpenRequest = true;
		}
	}

	public string GetAndroidID()
	{
		return adsHelper.Call<string>("getAndroidID");
	}
}
