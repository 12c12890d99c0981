// Stands in for the ads plug-in's base class (IAdsPlugin) that AdsPluginAND derives from. The
// native ads helper reports back by messages to the plug-in's object (AdShown / AdHidden, with
// the network: "0" PlayHaven, "1" Chartboost), which raise the events AdsManager listens to.
using UnityEngine;

public abstract class IAdsPlugin : MonoBehaviour
{
    public ActionDelegate<int> OnAdShown;

    public ActionDelegate<int> OnAdHidden;

    public abstract void ShowAd(string placement);

    public abstract void ShowMoreApps();

    public void AdShown(string network)
    {
        if (OnAdShown != null)
        {
            OnAdShown(int.Parse(network));
        }
    }

    public void AdHidden(string network)
    {
        if (OnAdHidden != null)
        {
            OnAdHidden(int.Parse(network));
        }
    }
}
