using System;
using System.IO;
using System.Reflection;

using Sfs2X.Entities.Data;

using UnityEngine;

using Xunit;

/// <summary>
/// The game's own code on the platform stand-ins: the shop's gold purchase through ShopHelper and
/// the store, which answers unpaid, and TankRemote keeping the game's log in a file.
/// </summary>
public class PlatformTests : IDisposable
{
	private static readonly FieldInfo PlayerData = typeof(CurrentPlayer).GetField("data", BindingFlags.NonPublic | BindingFlags.Static);

	// The static state as it was before the test, put back afterwards.
	private readonly SFSAPIExtensionResponses.RequestResponseDelegate savedResponses = SFSAPIExtensionResponses.onRequestResponse;
	private readonly object savedPlayerData = PlayerData.GetValue(null);
	private readonly string savedServerList = SFSAPIServerConfig.URL_LIST_OF_SERVERS;

	public PlatformTests()
	{
		Engine.Reset();
		// The server list is not fetched.
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = "file:///nonexistent/servers.properties";

		// As the scene holds them: the client singleton and the request queue.
		GameObject server = new GameObject("SFSAPI");
		server.AddComponent<SFSAPICoreInternal>();
		server.AddComponent<SFSAPIRequestQueue>();
	}

	public void Dispose()
	{
		InAppBilling.Instance.AnswerPaidForTest(false);
		SFSAPIExtensionResponses.onRequestResponse = savedResponses;
		PlayerData.SetValue(null, savedPlayerData);
		SFSAPIServerConfig.URL_LIST_OF_SERVERS = savedServerList;
		SFSAPIRequestQueue.Instance.ClearDataToSynchronize();
		Engine.Reset();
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
		GameObject managers = new GameObject("Managers");
		Camera camera = managers.AddComponent<Camera>();
		camera.orthographic = true;
		managers.AddComponent<MainMenuManager>();
		managers.AddComponent<TankMenuTransition>();
		new GameObject("SceneManager").AddComponent<SceneManager>();
		new GameObject("Loading").AddComponent<TankLoading>();

		GameObject window = MakeChild(null, "DialogWindow");
		window.AddComponent<TouchMenuManager>();
		ProcedurallyAnimatedButton[] buttons = new ProcedurallyAnimatedButton[3];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = MakeChild(window, "Button" + i).AddComponent<ProcedurallyAnimatedButton>();
		}
		TankDialogWindow dialog = window.AddComponent<TankDialogWindow>();
		dialog.Background = MakeChild(window, "Background");
		dialog.Icon = MakeChild(window, "Icon");
		dialog.Text = MakeChild(window, "Text").AddComponent<tk2dTextMesh>();
		dialog.Buttons = buttons;
		MainMenuManager.Instance.dialogs = new DialogWindow[] { dialog };
		Engine.Frame();
		return dialog;
	}

	private static ShopMenu MakeShop()
	{
		GameObject menu = MakeChild(null, "Shop");
		menu.AddComponent<TouchMenuManager>();
		return menu.AddComponent<ShopMenu>();
	}

	private static MenuElement MakeButton(ShopMenu shop, string name)
	{
		return MakeChild(shop.gameObject, name).AddComponent<ProcedurallyAnimatedButton>();
	}

	private static MenuEvent Click()
	{
		MenuEvent click = new MenuEvent(MenuEventType.Special);
		click.SpecialValue = 2;
		return click;
	}

	private static GameObject MakeChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.AddComponent<MeshRenderer>();
		if (parent != null)
		{
			child.transform.parent = parent.transform;
		}
		return child;
	}

	#endregion
}
