// Stands in for the mobile app tracking plug-in (MobileAppTrackerScipt), which reports purchases
// to an attribution service. Nothing is reported here; each action is only logged.
using UnityEngine;

public class MobileAppTrackerScipt
{
    public static void trackActionMAT(string action, bool isRevenueEvent, double price, string currency)
    {
        Debug.Log("MobileAppTracker: " + action + " " + price + " " + currency + " (not reported)");
    }
}
