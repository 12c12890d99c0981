using System;

using Sfs2X.Entities.Data;

using UnityEngine;

using Xunit;

/// <summary>
/// The menus as the game drives them: touches on the menu camera reach a screen's elements and
/// its OnMenuEvent, the game's dialogs answer the code that asked, and the game's own code
/// reloads the login scene on a chosen menu.
/// </summary>
public class MenuTests : IDisposable
{
	private readonly Camera menuCamera;

	public MenuTests()
	{
		Engine.Reset();

		GameObject managers = new GameObject("TequilaManagers");
		menuCamera = managers.AddComponent<Camera>();
		menuCamera.orthographic = true;
		menuCamera.transform.position = new Vector3(0f, 0f, -10f);
		managers.AddComponent<MainMenuManager>();
		managers.AddComponent<TankMenuTransition>();
		new GameObject("SceneManager").AddComponent<SceneManager>();
		new GameObject("Loading").AddComponent<TankLoading>();
		MainMenuManager.Instance.dialogs = new DialogWindow[] { MakeDialog() };
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	[Fact]
	public void UnknownUserDialogBackButtonReturnsToTheLoginMenu()
	{
		MakeMenu("LoginMenu");
		MakeMenu("EnterPasswordMenu");
		Engine.Frame();
		MainMenuManager.Instance.SetActiveMenu("EnterPasswordMenu");

		LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_MAIL;
		LoginManager.Instance.OnRequestResponse(RequestType.REQUEST_CHECK_USER_EXIST,
			SFSAPIExtensionResponses.ExtensionResponseErrorCode.CHECK_NICK_EMAIL_NOT_EXIST, new SFSObject());

		DialogWindow dialog = MainMenuManager.Instance.dialogs[0];
		Assert.Equal("DialogWindow", MainMenuManager.Instance.TopMenuName);
		Assert.Equal(LanguageManager.Instance.Text[90], dialog.Text.text);
		Assert.True(dialog.Buttons[DialogWindow.DIALOG_BUTTON_2].gameObject.active);
		Assert.False(dialog.Buttons[DialogWindow.DIALOG_OK].gameObject.active);

		// The dialog grows in first; a tap before that is ignored.
		Tap(dialog.Buttons[DialogWindow.DIALOG_BUTTON_2].gameObject);
		Assert.True(dialog.IsShown);
		Frames(60);

		Tap(dialog.Buttons[DialogWindow.DIALOG_BUTTON_2].gameObject);
		Frames(45);
		Assert.False(dialog.IsShown);
		Assert.Equal("LoginMenu", MainMenuManager.Instance.TopMenuName);
		Assert.Equal("EnterPasswordMenu", MainMenuManager.Instance.PreviousMenu);
	}

	[Fact]
	public void OutdatedClientReloadsTheLoginSceneOnTheVersionErrorMenu()
	{
		MakeMenuBackground();
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		Scene loginScene = new GameObject("LoginScene").AddComponent<LoginScene>();
		loginScene.InitMenu = "WelcomeMenu";
		MakeMenu("WelcomeMenu");
		VersionErrorMenu versionError = MakeMenu("VersionErrorMenu").AddComponent<VersionErrorMenu>();
		GameObject upgrade = MakeChild(versionError.gameObject, "UpgradeButton", new Vector3(0f, -1f, 0f));
		upgrade.AddComponent<ProcedurallyAnimatedButton>();
		tk2dTextMesh text = MakeChild(MakeChild(versionError.gameObject, "Frame", Vector3.zero), "Text", Vector3.zero).AddComponent<tk2dTextMesh>();
		Engine.Frame();
		SceneManager.Instance.LoadScene("LoginScene");
		Assert.Equal("WelcomeMenu", MainMenuManager.Instance.TopMenuName);

		// The player logs in by nick; the server answers "client older" with its message.
		LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_NICK;
		SFSObject reply = new SFSObject();
		reply.PutByte(SFSAPIExtensionResponses.VERSION_STATUS, (byte)SFSApiResponseParser.VersionCompare.ClientVersionOlder);
		reply.PutUtfString(SFSAPIExtensionResponses.ERROR_CODE_STRING, "Please update[NL]the game.");
		LoginManager.Instance.OnRequestResponse(RequestType.REQUEST_LOGIN, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, reply);

		Assert.Equal("LoginScene", SceneManager.Instance.CurrentSceneName);
		Assert.Equal("VersionErrorMenu", MainMenuManager.Instance.TopMenuName);
		Assert.Equal("Please update\nthe game.", text.text);

		// The upgrade button opens the store page.
		Tap(upgrade);
		Assert.Contains(Engine.Log, line => line.Contains("OpenURL: market://details?id="));
	}

	#region Helpers

	/// <summary>
	/// Presses and releases a finger on the object's centre, one frame each.
	/// </summary>
	private void Tap(GameObject target)
	{
		Vector3 screen = menuCamera.WorldToScreenPoint(target.transform.position);
		Touch touch = new Touch();
		touch.fingerId = 1;
		touch.position = new Vector2(screen.x, screen.y);
		touch.phase = TouchPhase.Began;
		Input.SimulatedTouches.Add(touch);
		Engine.Frame();
		Input.SimulatedTouches.Clear();
		touch.phase = TouchPhase.Ended;
		Input.SimulatedTouches.Add(touch);
		Engine.Frame();
		Input.SimulatedTouches.Clear();
	}

	private static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}

	private static GameObject MakeMenu(string name)
	{
		GameObject menu = new GameObject(name);
		menu.AddComponent<MeshRenderer>();
		menu.AddComponent<TouchMenuManager>();
		return menu;
	}

	/// <summary>
	/// A child with a unit-quad renderer whose touch box is its bounds, as the prefabs have it.
	/// </summary>
	private static GameObject MakeChild(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.AddComponent<MeshRenderer>();
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}

	/// <summary>
	/// The common dialog window: text, icon, shade and the three buttons by id.
	/// </summary>
	private static DialogWindow MakeDialog()
	{
		GameObject window = MakeMenu("DialogWindow");
		GameObject background = MakeChild(window, "Background", Vector3.zero);
		GameObject icon = MakeChild(window, "Icon", Vector3.zero);
		tk2dTextMesh text = MakeChild(window, "Text", Vector3.zero).AddComponent<tk2dTextMesh>();
		ProcedurallyAnimatedButton[] buttons = new ProcedurallyAnimatedButton[3];
		for (int i = 0; i < buttons.Length; i++)
		{
			GameObject button = MakeChild(window, "Button" + i, new Vector3(0f, -0.3f, -0.1f));
			button.transform.localScale = new Vector3(0.3f, 0.2f, 1f);
			buttons[i] = button.AddComponent<ProcedurallyAnimatedButton>();
		}

		TankDialogWindow dialog = window.AddComponent<TankDialogWindow>();
		dialog.Background = background;
		dialog.Icon = icon;
		dialog.Text = text;
		dialog.Buttons = buttons;
		window.transform.localScale = new Vector3(6f, 4f, 1f);
		foreach (ProcedurallyAnimatedButton button in buttons)
		{
			button.GenerateTouchbox();
		}
		return dialog;
	}

	private static void MakeMenuBackground()
	{
		GameObject holder = new GameObject("MenuBackground");
		holder.SetActive(false);
		MenuBackground background = holder.AddComponent<MenuBackground>();
		background.Gradient = MakeChild(holder, "Gradient", Vector3.zero);
		background.Gradient.AddComponent<GradientPlane>();
		background.Tanks = MakeChild(holder, "Tanks", Vector3.zero);
		background.Clouds = MakeChild(holder, "Clouds", Vector3.zero);
		background.Title = MakeChild(holder, "Title", Vector3.zero);
		background.RenderedBackground = MakeChild(holder, "RenderedBackground", Vector3.zero);
		background.RenderedBackground.renderer.sharedMaterial = new Material((Shader)null);
		holder.SetActive(true);
	}

	#endregion
}
