/*
 * Exercises lobby invitations typed on the simulated keyboard, weapon notifications, options
 * buttons and fields, the change-player flow and developer components. Typed input works like
 * this: press a ManagedInputField's button, set the text and done flag of the last
 * TouchScreenKeyboard, then await the request's reply. The constructor keeps the game handlers,
 * builds the menu scene with its dialog, adds ScreenColorize and records replies. MakeOptions
 * builds the options menu the option tests share. ButtonUp sends the button-up special event those
 * buttons react to, and State reads a button's state text.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu and social jobs not yet covered, as the program joins them: the lobby's e-mail and nick
/// invitations, the weapons' local notifications, the summary's shares, the options, the menu
/// sliders, the final screen's ads and the developer components.
/// </summary>
public class Jobs3Tests : GameScene
{
	/// <summary>
	/// The menu scene's dialog, whose text is compared with LanguageManager entries.
	/// </summary>
	private readonly DialogWindow dialog;

	public Jobs3Tests()
	{
		KeepGameHandlers(true);
		dialog = MakeMenuScene();
		new GameObject("ScreenColorize").AddComponent<ScreenColorize>();
		SFSAPIExtensionResponses.onRequestResponse += Record;
	}

	[Fact]
	public void EmailTypedInTheLobbyInvitesTheAccountOfThatAddress()
	{
		SFSAPIExtensionRequests.LoginByEmail("friend@mail.example", "secret1", true, "en", null);
		Await(RequestType.REQUEST_LOGIN);
		// The e-mail account's UUID, kept to check that this account joins the friend list.
		string friend = SFSAPIData.UUID;
		Logout();
		Register();
		Lobby lobby = MakeLobby();
		Engine.Frame();
		// The lobby's elements were retrieved on the frame above, so the field can be looked up by
		// name.
		ManagedInputField field = (ManagedInputField)lobby.Elements["AdvanceEmailInvite"];

		// The field opens on the keyboard; the player types the address and presses Done.
		lobby.OnMenuEvent(field.Button, Click());
		TouchScreenKeyboard.Last.text = "friend@mail.example";
		// Setting done after the text makes the field take the typed address and send the
		// invitation.
		TouchScreenKeyboard.Last.done = true;

		Reply invited = Await(RequestType.REQUEST_INVITE_FRIEND);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, invited.Code);
		Assert.Equal(0, invited.Parameters.GetByte("s"));
		Assert.True(SFSAPIData.FriendList.ContainsKey(friend));
		// After the invitation, the e-mail input is emptied and the field is hidden.
		Assert.Equal(string.Empty, ((InputField)lobby.Elements["EmailInput"]).Text);
		Assert.False(field.IsVisible());
	}

	[Fact]
	public void NickInvitesOfAFriendAndOfAnUnknownNickShowTheirTexts()
	{
		string[] friend = RegisterAndLogout();
		Register();
		SFSAPIExtensionRequests.InviteByNick(friend[1]);
		Await(RequestType.REQUEST_INVITE_FRIEND);
		Lobby lobby = MakeLobby();
		Engine.Frame();
		ManagedInputField field = (ManagedInputField)lobby.Elements["AdvanceNickInvite"];

		// Each pair is a nick to type and the index of the expected text: first the friend already
		// added, then a nick no account has.
		foreach (string[] invite in new[] { new[] { friend[1], "162" }, new[] { "nobody-has-this-nick", "163" } })
		{
			lobby.OnMenuEvent(field.Button, Click());
			TouchScreenKeyboard.Last.text = invite[0];
			TouchScreenKeyboard.Last.done = true;
			// The reply must arrive before the dialog text is checked.
			Await(RequestType.REQUEST_INVITE_FRIEND);
			// 162 "already your friend", 163 "no player with this nickname".
			Assert.Equal(LanguageManager.Instance.Text[int.Parse(invite[1])], dialog.Text.text);
			// OK closes the dialog, so the next round starts with it hidden.
			Press(dialog, DialogWindow.DIALOG_OK);
		}
	}

	[Fact]
	public void WeaponsNotReadyAreAnnouncedByLocalNotificationsUnlessPushIsOff()
	{
		// Offline mode is set before Initialize, so the weapons start as they do offline.
		SetOffline(true);
		// Log prefix of the sniper's notification; the delay in seconds follows it.
		string sniper = "Local notification recorded, not shown: WeaponPush" + (int)MoveType.SniperShot + " in ";

		// Offline the sniper starts half charged: ready in 30 s.
		CurrentPlayer.Initialize(null);
		string line = Engine.Log.Find(l => l.StartsWith(sniper));
		// The delay after the prefix must lie between 28 and 30, which allows for time passing
		// since the 30-second start.
		Assert.InRange(int.Parse(line.Substring(sniper.Length).Split(' ')[0]), 28, 30);

		// Charged, it is not announced again; with push off nothing is.
		Engine.Log.Clear();
		// After charging the sniper, its notification is no longer written while MegaShot's still
		// is.
		CurrentPlayer.WeaponsTimer.ChargeWeapon(MoveType.SniperShot);
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith(sniper));
		Assert.Contains(Engine.Log, l => l.Contains("WeaponPush" + (int)MoveType.MegaShot));
		Engine.Log.Clear();
		// With push turned off, SetNotifications writes no notification at all.
		GameSettings.PushEnabled = false;
		CurrentPlayer.WeaponsTimer.SetNotifications();
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("Local notification"));
	}

	[Fact]
	public void DeveloperComponentsAnswerTheirKeysAndTheTwitterLogin()
	{
		// SFSAPITestMain: the game counts as installed and the Twitter login is reported.
		new GameObject("Test").AddComponent<SFSAPITestMain>();
		// SoundTest: Space switches the music.
		new GameObject("SoundTest").AddComponent<SoundTest>();
		// The music state before Space; after the frame the opposite state is expected.
		bool music = SoundManager.Instance.MusicEnabled;
		Input.SimulatedKeysUp.Add(KeyCode.Space);
		Engine.Frame();
		// Cleared so the key does not count again in later frames.
		Input.SimulatedKeysUp.Clear();

		Assert.True(InstalledGames.IsGameInstalled("battlefriends_in_tanks"));
		Assert.Equal(!music, SoundManager.Instance.MusicEnabled);
		SFSAPISocialRequestsAndResponses.TwitterLogin();
		Frames(2);
		// Two frames after the call, the Twitter login reports False in the log.
		Assert.Contains(Engine.Log, l => l.StartsWith("Twitter login False"));
	}

	[Fact]
	public void SoundAndMusicButtonsSwitchTheSoundManagerAndShowTheirState()
	{
		OptionsMenuEvent options = MakeOptions();
		// One button-up on each turns sound effects and ambient sound off, both in the sound
		// manager and in the settings.
		ButtonUp(options, "SoundEffects");
		ButtonUp(options, "AmbientSound");

		Assert.False(SoundManager.Instance.SoundEnabled);
		Assert.False(GameSettings.SoundFXEnabled);
		Assert.False(SoundManager.Instance.MusicEnabled);
		Assert.False(GameSettings.AmbientSoundEnabled);
		// Sound effects off shows text 75; once switched on again, text 74.
		Assert.Equal(LanguageManager.Instance.Text[75], State(options, "SoundEffects"));

		ButtonUp(options, "SoundEffects");
		Assert.True(SoundManager.Instance.SoundEnabled);
		Assert.Equal(LanguageManager.Instance.Text[74], State(options, "SoundEffects"));
	}

	[Fact]
	public void NewNickTypedInTheOptionsIsTakenByTheServer()
	{
		Register();
		OptionsMenuEvent options = MakeOptions();
		Engine.Frame();
		ManagedInputField field = (ManagedInputField)options.Elements["AdvanceNickChange"];

		// Pressing the field's button opens the keyboard; the typed nick is sent once done is set.
		options.OnMenuEvent(field.Button, Click());
		TouchScreenKeyboard.Last.text = "Fresh Nick";
		TouchScreenKeyboard.Last.done = true;

		Reply synchronized = Await(RequestType.REQUEST_SYNCHRONIZE_OPTIONS);
		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, synchronized.Code);
		Assert.Equal(0, synchronized.Parameters.GetSFSObject(SFSAPIExtensionInternal.SYNCHRONIZE_OPTIONS_DATA).GetByte(SFSAPIExtensionInternal.NICK));
		// The server keeps the nick without its space, so "Fresh Nick" becomes "FreshNick", and
		// the reply holds byte 0 for the nick.
		Assert.Equal("FreshNick", SFSAPIData.Nick());
	}

	[Fact]
	public void ChangePlayerLogsOutAndOpensTheLoginMenu()
	{
		Register();
		new GameObject("TransformManager").AddComponent<TransformManager>();
		Scene loginScene = new GameObject("LoginScene").AddComponent<Scene>();
		// The login scene starts at WelcomeMenu; the test checks that changing player opens
		// LoginMenu without changing this value.
		loginScene.InitMenu = "WelcomeMenu";
		MakeMenu("LoginMenu");
		MakeMenu("WelcomeMenu");
		OptionsMenuEvent options = MakeOptions();
		Engine.Frame();

		ButtonUp(options, "ChangePlayer");
		// The change-player question is text 116; button 1 confirms it after the frames below.
		Assert.Equal(LanguageManager.Instance.Text[116], dialog.Text.text);
		Frames(60);
		dialog.OnMenuEvent(dialog.Buttons[DialogWindow.DIALOG_BUTTON_1], Click());

		Assert.Equal(SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, Await(RequestType.REQUEST_LOGOUT).Code);
		Assert.Equal("LoginScene", SceneManager.Instance.CurrentSceneName);
		Assert.Equal("LoginMenu", MainMenuManager.Instance.TopMenuName);
		// InitMenu is still WelcomeMenu, so LoginMenu was opened on top of it rather than set as
		// the scene's first menu.
		Assert.Equal("WelcomeMenu", loginScene.InitMenu);
	}

	#region Helpers

	/// <summary>
	/// The options menu: its window, the switch buttons (text, state, icon) and the three account
	/// fields, each with its button and inputs.
	/// </summary>
	private static OptionsMenuEvent MakeOptions()
	{
		GameObject menu = MakeMenu("OptionsMenu");
		MakeChild(menu, "Background");
		// The icons' sprite collection, on and off.
		tk2dSpriteCollectionData icons = new GameObject("Icons").AddComponent<tk2dSpriteCollectionData>();
		// Four sprite definitions, an on and an off icon for sound and for ambient, shared by
		// every button's icon.
		icons.spriteDefinitions = Array.ConvertAll(new[] { "ico_sound", "ico_sound_off", "ico_ambient", "ico_ambient_off" }, n => new tk2dSpriteDefinition { name = n });
		// Each switch button gets a sprite, a button and Text, State and Icon children; State
		// reads the State child's text.
		foreach (string name in new[] { "SoundEffects", "AmbientSound", "Notifications", "CanBeRandom", "ChangePlayer" })
		{
			GameObject button = MakeChild(menu, name);
			button.AddComponent<tk2dSprite>();
			button.AddComponent<ProcedurallyAnimatedButton>();
			MakeChild(button, "Text").AddComponent<tk2dTextMesh>();
			MakeChild(button, "State").AddComponent<tk2dTextMesh>();
			MakeChild(button, "Icon").AddComponent<tk2dSprite>().collection = icons;
		}
		MakeAccountFields(menu);
		OptionsMenuEvent options = menu.AddComponent<OptionsMenuEvent>();
		options.Window = MakeChild(menu, "Window").AddComponent<ScrollableWindow>();
		// Runs after every child and the options component exist, so Elements holds all of them by
		// name.
		menu.GetComponent<TouchMenuManager>().RetrieveElements();
		return options;
	}

	private static void ButtonUp(MenuEventCallback menu, string button)
	{
		// A special event carrying the ButtonUp value, rather than the click used for other menus,
		// is what these option buttons act on.
		MenuEvent up = new MenuEvent(MenuEventType.Special);
		up.SpecialValue = (int)SpecialValue.ButtonUp;
		menu.OnMenuEvent(menu.Elements[button], up);
	}

	private static string State(MenuEventCallback menu, string button)
	{
		// FindChild looks up the State child under the element by its name.
		return menu.Elements[button].transform.FindChild("State").GetComponent<tk2dTextMesh>().text;
	}

	#endregion
}
