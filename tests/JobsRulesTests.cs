using System;
using System.Globalization;
using System.Reflection;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules the menu and social jobs rest on: the version check answer that picks the error menu
/// and the balance version a reply makes current.
/// </summary>
public class JobsRulesTests : IDisposable
{
	/// <summary>
	/// Captured before any test changes this static state, so Dispose can put it back for the tests
	/// that run later.
	/// </summary>
	private readonly bool savedOffline = OfflineMode.IsOffline;
	private readonly int savedGameplayVersion = SFSAPIBalanceInternal.currentGameplayBalanceVersion;
	private readonly int savedEconomicVersion = SFSAPIBalanceInternal.currentEconomicBalanceVersion;

	public JobsRulesTests()
	{
		Engine.Reset();
		ServerStandIn.GameServer.Reset();
	}

	public void Dispose()
	{
		// Restored through reflection, the same way the balance test sets it.
		typeof(OfflineMode).GetProperty("IsOffline").SetValue(null, savedOffline);
		SFSAPIBalanceInternal.currentGameplayBalanceVersion = savedGameplayVersion;
		SFSAPIBalanceInternal.currentEconomicBalanceVersion = savedEconomicVersion;
		// Emptying the stored tables keeps versions parsed here from being found by later tests.
		SFSAPIBalanceInternal.gameplayBalanceByVersion.Clear();
		SFSAPIBalanceInternal.economicBalanceByVersion.Clear();
		Balance.CurrentBalance.LoadDefaultBalance();
		Engine.Reset();
		ServerStandIn.GameServer.Reset();
	}

	[Fact]
	public void NewerClientOpensTheNewVersionErrorMenu()
	{
		// The scene manager, loading screen and LoginScene get one frame before the reply, since
		// the asserts read the scene's InitMenu and the manager's current scene name.
		new GameObject("SceneManager").AddComponent<SceneManager>();
		new GameObject("Loading").AddComponent<TankLoading>();
		Scene loginScene = new GameObject("LoginScene").AddComponent<Scene>();
		Engine.Frame();

		SFSObject reply = new SFSObject();
		// The reply holds only the version status byte; with ClientVersionNewer and NO_ERROR the
		// scene stays LoginScene and its InitMenu becomes NewVersionErrorMenu.
		reply.PutByte(SFSAPIExtensionResponses.VERSION_STATUS, (byte)SFSApiResponseParser.VersionCompare.ClientVersionNewer);
		LoginManager.Instance.OnRequestResponse(RequestType.REQUEST_LOGIN, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, reply);

		Assert.Equal("NewVersionErrorMenu", loginScene.InitMenu);
		Assert.Equal("LoginScene", SceneManager.Instance.CurrentSceneName);
	}

	[Fact]
	public void OnlyTheLoginReplyMakesItsGameplayBalanceCurrentAndEitherCanBeLoaded()
	{
		// The second argument marks the login reply: version 7 is parsed with true and version 8
		// with false, so 7 stays current while 8 is still stored under gameplay_balance_8.
		SFSAPIBalanceInternal.ParseBalanceData(Reply("gb", 7, "Gravity", "3.5"), true);
		SFSAPIBalanceInternal.ParseBalanceData(Reply("gb", 8, "Gravity", "4.5"), false);
		// The economic version 3 becomes current even though it is parsed with false.
		SFSAPIBalanceInternal.ParseBalanceData(Reply("eb", 3, "unused", "0"), false);

		Assert.Equal(7, SFSAPIBalance.CurrentGameplayBalanceVersion);
		Assert.Equal(3, SFSAPIBalance.CurrentEconomicBalanceVersion);
		// Kept in storage for the next run as well.
		Assert.Equal(7, PlayerPrefs.GetInt("gameplay_balance_version"));
		Assert.True(PlayerPrefs.HasKey("gameplay_balance_8"));

		// A game saved with version 8 plays by it, online, on a device whose decimal mark is a comma.
		typeof(OfflineMode).GetProperty("IsOffline").SetValue(null, false);
		bool finished = false;
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formatting uses a decimal comma, so this checks that the stored text 4.5 still
		// loads as 4.5; the finally restores the culture even if loading throws.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Balance.LoadGameplayBalance(8, () => finished = true);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Assert.True(finished);
		Assert.Equal(8, Balance.CurrentBalance.Version);
		Assert.Equal(4.5f, Balance.CurrentBalance.Gravity);
		Balance.LoadGameplayBalance(SFSAPIBalance.CurrentGameplayBalanceVersion);
		Assert.Equal(3.5f, Balance.CurrentBalance.Gravity);
	}

	/// <summary>
	/// Builds the shape the parser reads: Reply("gb", 7, "Gravity", "3.5") gives gb holding the
	/// version as the text 7 and a data object with Gravity set to 3.5.
	/// </summary>
	private static SFSObject Reply(string key, int version, string field, string value)
	{
		SFSObject data = new SFSObject();
		data.PutUtfString(field, value);
		SFSObject balance = new SFSObject();
		balance.PutUtfString("version", version.ToString());
		balance.PutSFSObject("data", data);
		SFSObject reply = new SFSObject();
		reply.PutSFSObject(key, balance);
		return reply;
	}
}
