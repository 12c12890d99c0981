// Stands in for the Java ads helper (AdvertsHelper) that AdsPluginAND reaches through the engine's
// Android bridge (AndroidJavaObject), which drives the PlayHaven and Chartboost SDKs. No ad and no
// "more apps" page is shown here: each request is answered at once, as the Java side answers, by
// telling the plug-in on its object that the ad is gone (AdHidden, with the network: "0" PlayHaven,
// "1" Chartboost). There is no device, so there is no Android id.
// It compiles with the game because the bridge looks for Java stand-ins outside the engine's assembly.
using UnityEngine;

public class AdvertsHelper
{
    private const string PluginObject = "AdsPluginAND";

    private const string PlayHaven = "0";

    private const string Chartboost = "1";

    public AdvertsHelper(object activity, string appId, string appSignature, string appToken, string appSecret)
    {
    }

    public static void showPlayHavenAd(string placement)
    {
        NothingShown(PlayHaven);
    }

    public static void showPlayHavenMoreGames()
    {
        NothingShown(PlayHaven);
    }

    public static void sendPlayHavenOpenRequest()
    {
    }

    public void showChartboostAd(string placement)
    {
        NothingShown(Chartboost);
    }

    public void showChartboostMoreApps()
    {
        NothingShown(Chartboost);
    }

    public void stopShowingAd()
    {
    }

    public string getAndroidID()
    {
        return null;
    }

    private static void NothingShown(string network)
    {
        Debug.Log("AdvertsHelper: no ad is shown here");
        GameObject plugin = GameObject.Find(PluginObject);
        if (plugin != null)
        {
            plugin.GetComponent<IAdsPlugin>().AdHidden(network);
        }
    }
}
