using System;

using Sfs2X.Entities.Data;

using UnityEngine;

using Xunit;

/// <summary>
/// The menus as the game drives them: touches on the menu camera reach a screen's elements and
/// its OnMenuEvent, the game's dialogs answer the code that asked, and the game's own code
/// reloads the login scene on a chosen menu.
/// </summary>
public class MenuTests : GameScene
{
	private readonly Camera menuCamera;

	public MenuTests()
	{
		menuCamera = MakeMenuManagers();
		menuCamera.transform.position = new Vector3(0f, 0f, -10f);
		MainMenuManager.Instance.dialogs = new DialogWindow[] { MakeTouchDialog() };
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

	/// <summary>
	/// A child at a local position, as the prefabs have it.
	/// </summary>
	private static GameObject MakeChild(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = MakeChild(parent, name);
		child.transform.localPosition = localPosition;
		return child;
	}

	/// <summary>
	/// The common dialog as its prefab lays it out: a window of 6 by 4 with its three buttons
	/// below the centre, each touched within its bounds.
	/// </summary>
	private static DialogWindow MakeTouchDialog()
	{
		DialogWindow dialog = MakeDialog();
		dialog.transform.localScale = new Vector3(6f, 4f, 1f);
		foreach (ProcedurallyAnimatedButton button in dialog.Buttons)
		{
			button.transform.localPosition = new Vector3(0f, -0.3f, -0.1f);
			button.transform.localScale = new Vector3(0.3f, 0.2f, 1f);
			button.GenerateTouchbox();
		}
		return dialog;
	}

	#endregion
}
