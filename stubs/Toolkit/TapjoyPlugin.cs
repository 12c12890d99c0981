// Stands in for the Tapjoy offer-wall plug-in (TapjoyPlugin). No offer wall is shown here and no
// tap points are earned or spent; each call is only logged.
using UnityEngine;

public class TapjoyPlugin
{
    public static void ShowOffers()
    {
        Debug.Log("TapjoyPlugin: no offer wall is shown here");
    }

    public static void SpendTapPoints(int points)
    {
        Debug.Log("TapjoyPlugin: " + points + " tap points not spent, there are none here");
    }
}
