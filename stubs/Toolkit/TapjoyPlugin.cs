// Stands in for the Tapjoy offer-wall plug-in (TapjoyPlugin), an ad service. No offer wall is shown here and
// no offer can be completed, so no tap points are earned: GetTapPoints answers what this run holds (none,
// unless a test's own call to AwardTapPoints gives some) and SpendTapPoints deducts what is spent.
using System;
using UnityEngine;

public class TapjoyPlugin
{
    private static int tapPoints;

    public static void ShowOffers()
    {
        Debug.Log("TapjoyPlugin: no offer wall is shown here");
    }

    public static void GetTapPoints(Action<int> onTapPoints)
    {
        onTapPoints(tapPoints);
    }

    public static void SpendTapPoints(int points)
    {
        tapPoints -= points;
        Debug.Log("TapjoyPlugin: " + points + " tap points spent, " + tapPoints + " left");
    }

    /// <summary>For a test's own call only: the points a completed offer would award.</summary>
    public static void AwardTapPoints(int points)
    {
        tapPoints += points;
    }
}
