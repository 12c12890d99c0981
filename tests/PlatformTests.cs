using System;
using System.IO;

using Sfs2X.Entities.Data;

using UnityEngine;

using Xunit;

/// <summary>
/// The game's own code on the platform stand-ins: the shop's gold purchase through ShopHelper and
/// the store, which answers unpaid, and TankRemote keeping the game's log in a file.
/// </summary>
public class PlatformTests : GameScene
{
	public PlatformTests()
	{
		// As the scene holds them: the client singleton and the request queue.
		MakeClient();
	}

	public override void Dispose()
	{
		InAppBilling.Instance.AnswerPaidForTest(false);
		base.Dispose();
	}

	[Fact]
	public void UnpaidGoldPurchaseGrantsNoGoldAndShowsThePurchaseFailedDialog()
	{
		DialogWindow dialog = MakeShopScene();
		ShopMenu shop = MakeShop();
		PlayerData.SetValue(null, new SFSObject());
		int cash = CurrentPlayer.Cash;

		shop.OnMenuEvent(MakeButton(shop, "ButtonGold2"), Click());

		Assert.Equal(cash, CurrentPlayer.Cash);
		Assert.True(dialog.IsShown);
		Assert.Equal(LanguageManager.Instance.Text[413], dialog.Text.text);
	}

	[Fact]
	public void TankRemoteWritesTheLogUnderItsHeader()
	{
		string directory = Path.Combine(Application.persistentDataPath, "Tank");
		string[] before = Directory.Exists(directory) ? Directory.GetFiles(directory) : new string[0];

		new TankRemote();
		Debug.Log("first line");
		Debug.LogError("second line");

		string[] files = Array.FindAll(Directory.GetFiles(directory), file => Array.IndexOf(before, file) < 0);
		string file = Assert.Single(files);
		string[] lines = File.ReadAllLines(file);
		File.Delete(file);
		Assert.StartsWith("====", lines[0]);
		Assert.Contains("System: Android", lines);
		Assert.Contains(lines, line => line.StartsWith("UUID: "));
		int header = Array.LastIndexOf(lines, lines[0]);
		Assert.EndsWith("first line", lines[header + 1]);
		Assert.Contains(lines, line => line.EndsWith("[Error] second line"));
	}

	#region Helpers

	/// <summary>
	/// The menu camera and manager, with the common dialog the shop reports through.
	/// </summary>
	private static DialogWindow MakeShopScene()
	{
		MakeMenuManagers();
		DialogWindow dialog = MakeDialog();
		MainMenuManager.Instance.dialogs = new DialogWindow[] { dialog };
		Engine.Frame();
		return dialog;
	}

	private static ShopMenu MakeShop()
	{
		return MakeMenu("Shop").AddComponent<ShopMenu>();
	}

	private static MenuElement MakeButton(ShopMenu shop, string name)
	{
		return MakeChild(shop.gameObject, name).AddComponent<ProcedurallyAnimatedButton>();
	}

	#endregion
}
