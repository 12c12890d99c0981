/*
 * Provides a lazily created ad front end. The first Instance access builds a GameObject with this
 * component, which takes the Android ads plugin singleton and relays the plugin's shown and hidden
 * events to OnAdShown and OnAdHide. ShowAd and ShowMoreApps forward to the plugin, or log an error
 * when no plugin was obtained.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	public const int PlayHaven = 0;

	public const int Chartboost = 1;

	public static string PlacementStart = "on_game_start";

	public static string PlacementAfter1 = "after_1_round";

	public static string PlacementAfter2 = "after_2_rounds";

	public static string PlacementAfter3 = "after_3_rounds";

	private IAdsPlugin adsPlugin;

	public ActionDelegate<int> OnAdShown;

	public ActionDelegate<int> OnAdHide;

	private static AdsManager instance;

	public static AdsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("AdsManager").AddComponent<AdsManager>();
				instance.AdsManagerInit();
			}
			return instance;
		}
	}

	/// <summary>
	/// Calling this again subscribes a second time, so each plugin event would then reach the
	/// listeners twice.
	/// </summary>
	public void AdsManagerInit()
	{
		adsPlugin = AdsPluginAND.Instance;
		if (adsPlugin != null)
		{
			adsPlugin.OnAdShown += NotifyAddShown;
			adsPlugin.OnAdHidden += NotifyAddHidden;
		}
	}

	public void ShowAd(string placement)
	{
		if (adsPlugin != null)
		{
			adsPlugin.ShowAd(placement);
		}
		else
		{
			TDebug.LogError("Ads plugin not initialized!");
		}
	}

	public void ShowMoreApps()
	{
		if (adsPlugin != null)
		{
			adsPlugin.ShowMoreApps();
		}
		else
		{
			TDebug.LogError("Ads plugin not initialized!");
		}
	}

	protected void NotifyAddShown(int type)
	{
		if (OnAdShown != null)
		{
			OnAdShown(type);
		}
	}

	protected void NotifyAddHidden(int type)
	{
		if (OnAdHide != null)
		{
			OnAdHide(type);
		}
	}
}
