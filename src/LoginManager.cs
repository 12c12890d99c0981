/*
 * Runs the client's login flow as a lazily created singleton. The public methods send nick, email,
 * Facebook, automatic or register logins and user-existence checks through
 * SFSAPIExtensionRequests. OnRequestResponse, subscribed to SFSAPIExtensionResponses in the
 * constructor, routes the replies to dialogs, menu transitions, scene loads and loading
 * indicators. loginType, Nick, Email, Password and showTutorialAfterLogin are stored when a
 * request goes out and read back when its reply arrives, so loginType must hold the intended value
 * before the reply comes in. A successful login goes either to MenuScene or through the tutorial
 * start into WorldScene.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;

public class LoginManager
{
	/// <summary>
	/// Selects how a successful login reply is routed in HandleUserLoggedInResponse and which retry
	/// ShowUserDoesntExistWindow sends.
	/// </summary>
	public enum LoginType
	{
		LOGIN_AUTO,
		LOGIN_BY_NICK,
		LOGIN_BY_MAIL,
		LOGIN_BY_FB,
		REGISTER_AND_LOGIN
	}

	private static LoginManager instance;

	public LoginManager.LoginType loginType;

	/// <summary>
	/// Filled only when a login reply reports a client version other than ClientVersionEqual;
	/// wrongVersionText is stored alongside it.
	/// </summary>
	public SFSApiResponseParser.VersionCompare versionStatus;

	public string wrongVersionText;

	/// <summary>
	/// Set from the forceRegister argument of each login call, cleared by AutoLogin, and set again
	/// at the end of ShowTutorial's callback chain.
	/// </summary>
	private bool showTutorialAfterLogin;

	public string Email
	{
		get;
		set;
	}

	public string Nick
	{
		get;
		set;
	}

	public string Password
	{
		get;
		set;
	}

	/// <summary>
	/// Recomputed on every existence reply handled in a login scene, and cleared by
	/// CheckIfUserExistsByMail before an email check is sent.
	/// </summary>
	public bool IsEmailForCurrentNick
	{
		get;
		set;
	}

	/// <summary>
	/// Created on first access and reused afterwards; the shown code reaches the manager only
	/// through this property.
	/// </summary>
	public static LoginManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LoginManager();
			}
			return instance;
		}
	}

	public LoginManager()
	{
		// Every instance built adds its own handlers to these static events.
		SFSAPIExtensionResponses.onRequestStarted += OnRequestStarted;
		SFSAPIExtensionResponses.onRequestResponse += OnRequestResponse;
	}

	public void OnRequestStarted(RequestType requestType, SFSObject parameters)
	{
	}

	/// <summary>
	/// Any scene other than MenuScene and WorldScene counts as a login scene, so the existence and
	/// error handling is skipped once the player has left the login screens.
	/// </summary>
	private bool IsLoginScene()
	{
		return SceneManager.Instance.CurrentSceneName != "MenuScene" && SceneManager.Instance.CurrentSceneName != "WorldScene";
	}

	public void OnRequestResponse(RequestType requestType, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		// Existence replies, login replies and connect timeouts are checked by three separate ifs;
		// the request types differ, so one reply reaches at most one branch.
		if (requestType == RequestType.REQUEST_CHECK_USER_EXIST && IsLoginScene())
		{
			// Example: LOGIN_BY_NICK with an error-code string "a@b" gives true, so even a
			// CHECK_NICK_EMAIL_NOT_EXIST reply moves on to EnterPasswordMenu instead of the
			// missing-user dialog.
			IsEmailForCurrentNick = (loginType == LoginType.LOGIN_BY_NICK && parameters.ContainsKey(SFSAPIExtensionResponses.ERROR_CODE_STRING) && parameters.GetUtfString(SFSAPIExtensionResponses.ERROR_CODE_STRING).Contains("@"));
			if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.CHECK_NICK_EMAIL_NOT_EXIST && !IsEmailForCurrentNick)
			{
				ShowUserDoesntExistWindow();
			}
			else
			{
				(MainMenuManager.Instance.TransitionManager as TankMenuTransition).ChangeMenu("EnterPasswordMenu", null, TankMenuTransition.TransitionType.MoveMenuToLeft);
			}
			// The CheckIfUserExists indicator shown by the two check methods is hidden here after
			// either outcome.
			Loading.Instance.Hide(TankLoading.CheckIfUserExists);
		}
		if (requestType == RequestType.REQUEST_LOGIN)
		{
			// Success is handled in every scene; failures only in a login scene, where the Logging
			// indicator is hidden once the error feedback has been started.
			if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
			{
				HandleUserLoggedInResponse(parameters);
			}
			else if (IsLoginScene())
			{
				HandleLoginErrors(parameters, errorCode);
				Loading.Instance.Hide(TankLoading.Logging);
			}
		}
		// With the network reachable, a connect timeout clears every indicator. When auto login is
		// also possible and not offline, reconnect is allowed and the friend list is requested
		// behind a Logging indicator. With no network, only IsAfterFirstLogin is set, and only if
		// auto login is possible.
		if (requestType == RequestType.REQUEST_CONNECT && errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT)
		{
			if (InternetHelper.InternetReachability != iPhoneNetworkReachability.NotReachable)
			{
				Loading.Instance.HideAll();
				if (Instance.CanAutoLogin() && !OfflineMode.IsOffline)
				{
					SFSAPICoreInternal.Instance.AllowReconnect = true;
					SFSAPICoreInternal.Instance.IsAfterFirstLogin = true;
					Loading.Instance.Show(TankLoading.Logging, 1, LanguageManager.Instance.Text[279]);
					SFSAPIExtensionRequests.LoadFriendList();
				}
			}
			else if (Instance.CanAutoLogin())
			{
				SFSAPICoreInternal.Instance.IsAfterFirstLogin = true;
			}
		}
	}

	/// <summary>
	/// Maps each login error code to feedback; codes not listed show nothing. In both confirmation
	/// dialogs only button 2 leads anywhere, and the menu change is skipped when that menu is
	/// already on top.
	/// </summary>
	private void HandleLoginErrors(SFSObject parameters, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode)
	{
		if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_BAD_USERNAME)
		{
			ShowUserDoesntExistWindow();
		}
		else if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_BAD_PASSWORD)
		{
			SoundManager.Instance.PlaySound("Error");
			MainMenuManager.Instance.ShowInfoDialog(LanguageManager.Instance.Text[297]);
		}
		else if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.FACEBOOK_LOGIN_FAILED)
		{
			SoundManager.Instance.PlaySound("Error");
			if (MainMenuManager.Instance.TopMenuName != "LoginMenu")
			{
				(MainMenuManager.Instance.TransitionManager as TankMenuTransition).ChangeMenu("LoginMenu", null, TankMenuTransition.TransitionType.MoveMenuToRight);
			}
		}
		else if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_USER_ALREADY_LOGGED)
		{
			SoundManager.Instance.PlaySound("Error");
			MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[354], delegate(DialogWindow dialog, int button)
			{
				if (button == 2 && MainMenuManager.Instance.TopMenuName != "LoginMenu")
				{
					(MainMenuManager.Instance.TransitionManager as TankMenuTransition).ChangeMenu("LoginMenu", null, TankMenuTransition.TransitionType.MoveMenuToRight);
				}
			}, 2);
		}
		else if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.LOGIN_PASSWORD_RESET_SENT)
		{
			MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[16], delegate(DialogWindow dialog, int button)
			{
				if (button == 2 && MainMenuManager.Instance.TopMenuName != "EnterPasswordMenu")
				{
					(MainMenuManager.Instance.TransitionManager as TankMenuTransition).ChangeMenu("EnterPasswordMenu", null, TankMenuTransition.TransitionType.MoveMenuToRight);
				}
			}, 2);
		}
	}

	/// <summary>
	/// A version mismatch is checked first and applies in any scene: LoginScene's InitMenu is set
	/// before the scene loads, so it opens on the error menu. Otherwise the reply is used only in a
	/// login scene, after the economic balance for the current version is loaded.
	/// </summary>
	private void HandleUserLoggedInResponse(SFSObject parameters)
	{
		if (SFSApiResponseParser.IsClientVersionStatusSent(parameters) && SFSApiResponseParser.GetClientVersionStatus(parameters) != SFSApiResponseParser.VersionCompare.ClientVersionEqual)
		{
			versionStatus = SFSApiResponseParser.GetClientVersionStatus(parameters);
			wrongVersionText = SFSApiResponseParser.GetClientWrongVersionText(parameters);
			// A status whose value is not zero selects NewVersionErrorMenu; the zero-valued one
			// selects VersionErrorMenu.
			string initMenu = (versionStatus != 0) ? "NewVersionErrorMenu" : "VersionErrorMenu";
			Scene loginScene = GameObject.Find("LoginScene").GetComponent<Scene>();
			loginScene.InitMenu = initMenu;
			SceneManager.Instance.LoadScene("LoginScene");
			Loading.Instance.HideAll();
		}
		else if (IsLoginScene())
		{
			Balance.LoadEconomicBalance(SFSAPIBalance.CurrentEconomicBalanceVersion);
			if (loginType == LoginType.LOGIN_BY_MAIL || loginType == LoginType.LOGIN_BY_NICK || loginType == LoginType.LOGIN_BY_FB || loginType == LoginType.LOGIN_AUTO)
			{
				// showTutorialAfterLogin is true after a forced-register login, or after a
				// previous ShowTutorial when no login call has reset it since.
				if (showTutorialAfterLogin)
				{
					Loading.Instance.Hide(TankLoading.Logging);
					ShowPasswordInOptionsScreen(parameters);
					ShowTutorial();
				}
				else if (SceneManager.Instance.CurrentSceneName != "MenuScene")
				{
					// Without the tutorial flag, the four plain login types go straight to
					// MenuScene unless it is already loaded.
					SceneManager.Instance.LoadScene("MenuScene");
				}
			}
			else if (loginType == LoginType.REGISTER_AND_LOGIN)
			{
				// Register-and-login always starts the tutorial, whatever the flag holds.
				Loading.Instance.Hide(TankLoading.Logging);
				ShowPasswordInOptionsScreen(parameters);
				ShowTutorial();
			}
		}
	}

	/// <summary>
	/// Button 0 retries the same kind of login with forceRegister true, so a successful reply takes
	/// the tutorial path. Button 1 returns to LoginMenu unless it is already on top.
	/// </summary>
	private void ShowUserDoesntExistWindow()
	{
		MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[90], delegate(DialogWindow dialog, int button)
		{
			if (button == 0)
			{
				Loading.Instance.Show(TankLoading.Logging, 1, LanguageManager.Instance.Text[279]);
				// Clearing Password first means the retry always sends string.Empty.
				Password = null;
				string password = (Password == null) ? string.Empty : Password;
				if (loginType == LoginType.LOGIN_BY_NICK)
				{
					LoginByNick(Nick, password, true, null);
				}
				else if (loginType == LoginType.LOGIN_BY_FB)
				{
					LoginByFacebook(true);
				}
				else if (loginType == LoginType.LOGIN_BY_MAIL)
				{
					LoginByEmail(Email, password, true, null);
				}
				else
				{
					// Auto and register logins have no identifier to retry with: nothing is sent.
					Loading.Instance.Hide(TankLoading.Logging);
				}
			}
			else if (button == 1 && MainMenuManager.Instance.TopMenuName != "LoginMenu")
			{
				(MainMenuManager.Instance.TransitionManager as TankMenuTransition).ChangeMenu("LoginMenu", null, TankMenuTransition.TransitionType.MoveMenuToRight);
			}
		}, 1, 0);
	}

	/// <summary>
	/// Does nothing when the reply carries no password; otherwise hands it to the first
	/// OptionsMenuEvent found in the scene.
	/// </summary>
	private void ShowPasswordInOptionsScreen(SFSObject parameters)
	{
		string password = SFSApiResponseParser.GetPassword(parameters);
		if (password != null)
		{
			OptionsMenuEvent optionsMenuEvent = UnityEngine.Object.FindObjectOfType(typeof(OptionsMenuEvent)) as OptionsMenuEvent;
			optionsMenuEvent.ShowPlainTextPassword(password);
		}
	}

	/// <summary>
	/// Order matters: time sync, then player init, then the tutorial and WorldScene load. The flag
	/// is set last; every login call resets it.
	/// </summary>
	private void ShowTutorial()
	{
		Loading.Instance.Show(TankLoading.SceneLoading, 1, LanguageManager.Instance.Text[275]);
		ServerTimer.Instance.SynchronizeTimeWithServer(delegate
		{
			CurrentPlayer.Initialize(delegate
			{
				TutorialMode.ActivateTutorial();
				SceneManager.Instance.LoadScene("WorldScene");
				showTutorialAfterLogin = true;
			});
		});
	}

	public void CheckIfUserExistsByNick(string nick)
	{
		Loading.Instance.Show(TankLoading.CheckIfUserExists, 2, string.Empty);
		SFSAPIExtensionRequests.CheckIfNickExist(nick);
	}

	public void CheckIfUserExistsByMail(string email)
	{
		// Reset before the request so a value left from an earlier nick check cannot apply to this
		// email.
		Instance.IsEmailForCurrentNick = false;
		Loading.Instance.Show(TankLoading.CheckIfUserExists, 2, string.Empty);
		SFSAPIExtensionRequests.CheckIfEmailExist(email);
	}

	public void RegisterAndLogin()
	{
		// Sends only the language code. The reply is routed by whatever loginType already holds,
		// since this method leaves it and showTutorialAfterLogin unchanged.
		SFSAPIExtensionRequests.Login(OptionsMenuEvent.getLanguageCode(LanguageManager.Instance.CurrentLanguage));
	}

	public void LoginByFacebook(bool forceRegister)
	{
		showTutorialAfterLogin = forceRegister;
		SFSAPIExtensionRequests.LoginByFacebook(forceRegister, OptionsMenuEvent.getLanguageCode(LanguageManager.Instance.CurrentLanguage));
	}

	public void LoginByNick(string nick, string password, bool forceRegister, string passwordForReset)
	{
		// Nick and Password are kept so ShowUserDoesntExistWindow can retry with the same nick.
		Nick = nick;
		Password = password;
		showTutorialAfterLogin = forceRegister;
		SFSAPIExtensionRequests.LoginByNick(nick, password, forceRegister, OptionsMenuEvent.getLanguageCode(LanguageManager.Instance.CurrentLanguage), passwordForReset);
	}

	public void LoginByEmail(string email, string password, bool forceRegister, string passwordForReset)
	{
		// Email is not stored here; LoginByMail in the login view sets it before the existence
		// check.
		showTutorialAfterLogin = forceRegister;
		SFSAPIExtensionRequests.LoginByEmail(email, password, forceRegister, OptionsMenuEvent.getLanguageCode(LanguageManager.Instance.CurrentLanguage), passwordForReset);
	}

	public bool CanAutoLogin()
	{
		return SFSAPIExtensionRequests.CanAutoLogin();
	}

	public void AutoLogin()
	{
		// Clearing the flag makes a successful auto login go to MenuScene instead of the tutorial.
		loginType = LoginType.LOGIN_AUTO;
		showTutorialAfterLogin = false;
		SFSAPIExtensionRequests.AutoLogin(OptionsMenuEvent.getLanguageCode(LanguageManager.Instance.CurrentLanguage));
	}

	public void Logout()
	{
		SFSAPIExtensionRequests.Logout();
	}
}
