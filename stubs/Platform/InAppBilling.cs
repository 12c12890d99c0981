// Stands in for the device store's in-app billing service that ShopHelper buys from. There is no
// store here, so it answers unpaid: a purchase ends Failed, nothing is owned to restore and no
// price is known. Only a test's own call (AnswerPaidForTest) makes purchases end Purchased; no
// start, setting or class of the game calls it.
using System.Collections.Generic;

public class InAppBilling
{
    private static InAppBilling instance;

    private bool answersPaid;

    private readonly List<string> owned = new List<string>();

    public static InAppBilling Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new InAppBilling();
            }
            return instance;
        }
    }

    /// <summary>For tests only: purchases end Purchased (true) or Failed (false, the default).</summary>
    public void AnswerPaidForTest(bool paid)
    {
        answersPaid = paid;
        if (!paid)
        {
            owned.Clear();
        }
    }

    /// <summary>Answers the store's price of each product it knows, and its currency; none here.</summary>
    public void QueryPrices(string[] productIds, ActionDelegate<Dictionary<string, string>, string> onPrices)
    {
        onPrices(new Dictionary<string, string>(), string.Empty);
    }

    public void Purchase(string productId, ActionDelegate<ShopPurchaseStatus> onResult)
    {
        if (answersPaid)
        {
            owned.Add(productId);
            onResult(ShopPurchaseStatus.Purchased);
        }
        else
        {
            onResult(ShopPurchaseStatus.Failed);
        }
    }

    /// <summary>Answers the products bought earlier that stay owned.</summary>
    public void RestorePurchases(ActionDelegate<string[]> onRestored)
    {
        onRestored(owned.ToArray());
    }
}
