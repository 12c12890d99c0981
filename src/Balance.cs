using UnityEngine;

/// <summary>
/// Static access point to the current gameplay and economic balance. Both start with defaults and
/// are only ever replaced in place.
/// </summary>
public class Balance
{
	/// <summary>
	/// Defaults are loaded before first use, so the properties never return null.
	/// </summary>
	static Balance()
	{
		CurrentBalance = new BalanceData();
		CurrentBalance.LoadDefaultBalance();
		
		CurrentEconomicBalance = new EconomicBalanceData();
		CurrentEconomicBalance.LoadDefaultBalance();
	}

	public static BalanceData CurrentBalance
	{
		get;
		private set;
	}

	public static EconomicBalanceData CurrentEconomicBalance
	{
		get;
		private set;
	}

	/// <summary>
	/// Ustawia balans gry na balans o podanej wersji.
	/// </summary>
	/// <param name="version">Numer wersji balansu, którą chcemy zastosować.</param>
	public static void LoadGameplayBalance(int version)
	{
        LoadGameplayBalance(version, null);
	}

    /// <summary>
    /// The gameplay balance loads with a completion callback, while the economic balance is loaded
    /// synchronously.
    /// </summary>
    public static void LoadGameplayBalance(int version, ActionDelegate onFinish)
    {
        CurrentBalance.LoadBalance(version, onFinish);
    }
	
	public static void LoadEconomicBalance(int version)
	{
		CurrentEconomicBalance.LoadBalance(version);
	}
}
