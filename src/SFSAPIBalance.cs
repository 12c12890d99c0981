using Sfs2X.Entities.Data;

/// <summary>
/// Static front of SFSAPIBalanceInternal: the balance versions in use and the balance data
/// stored for a version.
/// </summary>
public class SFSAPIBalance
{
	public static int CurrentGameplayBalanceVersion
	{
		get { return SFSAPIBalanceInternal.currentGameplayBalanceVersion; }
	}

	public static int CurrentEconomicBalanceVersion
	{
		get { return SFSAPIBalanceInternal.currentEconomicBalanceVersion; }
	}

	/// <summary>
	/// Null when this version was never received.
	/// </summary>
	public static SFSObject GetGameplayBalance(int version)
	{
		return SFSAPIBalanceInternal.GetGameplayBalance(version);
	}

	public static SFSObject GetEconomicBalance(int version)
	{
		return SFSAPIBalanceInternal.GetEconomicBalance(version);
	}
}
