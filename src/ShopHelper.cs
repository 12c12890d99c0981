using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// In-app purchase front of the shop: keeps the gold pack amounts, bonuses and prices the shop
/// shows, buys gold packs and store tanks from the store and reports each outcome through a
/// BuyCurrencyDelegate. Prices are indexed 0–4 for the gold packs and 5–7 for the store tanks.
/// </summary>
public class ShopHelper
{
    #region Enums

    /// <summary>
    /// What the shop can do with the tank shown in the tank swipe.
    /// </summary>
    public enum TankShopStatus
    {
        ACTIVE,
        AVALIABLE,
        BFAS,
        PREMIUM,
        COSTGOLD,
        COSTSTORE,
        NEEDRANK
    }

    /// <summary>
    /// What the shop can do with the planet shown in the planet swipe.
    /// </summary>
    public enum PlanetShopStatus
    {
        ACTIVE,
        COMMINGSOON
    }

    #endregion

    #region Constants

    private const int GoldPackCount = 5;

    /// <summary>
    /// Store product ids: the five gold packs, then the tanks sold by the store (Tank5, Tank7,
    /// Tank11).
    /// </summary>
    private static readonly string[] ProductIds = new string[]
    {
        "gold_pack_1", "gold_pack_2", "gold_pack_3", "gold_pack_4", "gold_pack_5",
        "tank_5", "tank_7", "tank_11"
    };

    /// <summary>
    /// Balance prices are in dollars; the shop reads the dollar prices from the balance itself.
    /// </summary>
    private const string BalanceCurrency = "$";

    #endregion

    #region Fields

    /// <summary>
    /// Gold in each pack, without its bonus.
    /// </summary>
    public static int[] GPAmounts;

    /// <summary>
    /// Bonus gold of packs 2–4 (index 0 is pack 2).
    /// </summary>
    public static int[] GPBonuses;

    /// <summary>
    /// Price of each product, without the currency sign.
    /// </summary>
    public static string[] GPPrices;

    /// <summary>
    /// Currency sign of GPPrices.
    /// </summary>
    public static string Currency;

    private static ShopHelper instance;

    #endregion

    #region Constructors

    /// <summary>
    /// Amounts and prices start from the current economic balance, so the shop can show them
    /// before the store has answered.
    /// </summary>
    static ShopHelper()
    {
        GPAmounts = new int[GoldPackCount];
        GPBonuses = new int[3];
        GPPrices = new string[ProductIds.Length];
        ReadGoldAmounts();
        ReadBalancePrices();
    }

    private ShopHelper()
    {
    }

    #endregion

    #region Properties

    public static ShopHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ShopHelper();
            }
            return instance;
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Asks the store for its prices. Only a full answer replaces the prices; otherwise the shop
    /// keeps the dollar prices of the current economic balance.
    /// </summary>
    public void RetrievePrices()
    {
        InAppBilling.Instance.QueryPrices(ProductIds, (Dictionary<string, string> prices, string currency) =>
        {
            foreach (string productId in ProductIds)
            {
                if (!prices.ContainsKey(productId) || string.IsNullOrEmpty(currency))
                {
                    ReadBalancePrices();
                    return;
                }
            }

            for (int i = 0; i < ProductIds.Length; i++)
            {
                GPPrices[i] = prices[ProductIds[i]];
            }
            Currency = currency;
        });
    }

    /// <summary>
    /// Reads the gold pack amounts and bonuses of the current economic balance, which may have
    /// changed since the last login.
    /// </summary>
    public void UpdateGoldAmounts()
    {
        ReadGoldAmounts();
        if (Currency == BalanceCurrency)
        {
            ReadBalancePrices();
        }
    }

    /// <summary>
    /// Buys gold pack 'pack' (0–4). On success the count is the pack's gold with its bonus.
    /// </summary>
    public void BuyGold(int pack, BuyCurrencyDelegate onBought)
    {
        InAppBilling.Instance.Purchase(ProductIds[pack], (ShopPurchaseStatus status) =>
        {
            int count = (status == ShopPurchaseStatus.Purchased) ? GPAmounts[pack] + GetBonus(pack) : 0;
            onBought(status, count, GPPrices[pack], pack);
        });
    }

    /// <summary>
    /// Buys the store product 'product' (a price index, 5–7 for the store tanks); the count is 1
    /// on success.
    /// </summary>
    public void BuyItem(int product, BuyCurrencyDelegate onBought)
    {
        InAppBilling.Instance.Purchase(ProductIds[product], (ShopPurchaseStatus status) =>
        {
            onBought(status, (status == ShopPurchaseStatus.Purchased) ? 1 : 0, GPPrices[product], product);
        });
    }

    /// <summary>
    /// Asks the store for the tanks bought earlier; each one is reported as Purchased with its
    /// price index. Gold packs are consumed when bought, so they are never restored.
    /// </summary>
    public void RestoreNonConsumables(BuyCurrencyDelegate onRestored)
    {
        InAppBilling.Instance.RestorePurchases((string[] productIds) =>
        {
            foreach (string productId in productIds)
            {
                int product = Array.IndexOf(ProductIds, productId);
                if (product >= GoldPackCount)
                {
                    onRestored(ShopPurchaseStatus.Purchased, 1, GPPrices[product], product);
                }
            }
        });
    }

    #endregion

    #region Private methods

    private static int GetBonus(int pack)
    {
        return (pack >= 1 && pack <= GPBonuses.Length) ? GPBonuses[pack - 1] : 0;
    }

    private static void ReadGoldAmounts()
    {
        EconomicBalanceData balance = Balance.CurrentEconomicBalance;

        GPAmounts[0] = balance.GoldPack1Amount;
        GPAmounts[1] = balance.GoldPack2Amount;
        GPAmounts[2] = balance.GoldPack3Amount;
        GPAmounts[3] = balance.GoldPack4Amount;
        GPAmounts[4] = balance.GoldPack5Amount;

        GPBonuses[0] = balance.GoldPack2Bonus;
        GPBonuses[1] = balance.GoldPack3Bonus;
        GPBonuses[2] = balance.GoldPack4Bonus;
    }

    /// <summary>
    /// Balance prices are in cents; for example 199 becomes "1.99".
    /// </summary>
    private static void ReadBalancePrices()
    {
        EconomicBalanceData balance = Balance.CurrentEconomicBalance;
        int[] cents = new int[]
        {
            balance.GoldPack1Price, balance.GoldPack2Price, balance.GoldPack3Price, balance.GoldPack4Price, balance.GoldPack5Price,
            balance.Tank5ToUnlock, balance.Tank7ToUnlock, balance.Tank11ToUnlock
        };

        for (int i = 0; i < cents.Length; i++)
        {
            GPPrices[i] = (cents[i] / 100f).ToString("0.00", CultureInfo.InvariantCulture);
        }
        Currency = BalanceCurrency;
    }

    #endregion
}
