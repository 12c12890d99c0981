// Stands in for the ads plug-in's base class (IAdsPlugin) that AdsPluginAND derives from. The
// native ads helper reports back to the plug-in (AdHidden, with the network: "0" PlayHaven,
// "1" Chartboost), which raises the event AdsManager listens to; no ad is ever shown here.
using UnityEngine;

public abstract class IAdsPlugin : MonoBehaviour
{
    public ActionDelegate<int> OnAdShown;

    public ActionDelegate<int> OnAdHidden;

    public abstract void ShowAd(string placement);

    public abstract void ShowMoreApps();

    public void AdHidden(string network)
    {
        if (OnAdHidden != null)
        {
            OnAdHidden(int.Parse(network));
        }
    }
}
