/*
 * Drives the lobby menu, which lists the player's opponents, starts or resumes matches, and sends
 * friend invitations by nick, e-mail, random match, Facebook, Twitter and SMS. Most server work
 * follows one pattern: a handler is added to a static response event, the request is sent, and the
 * handler removes itself once a response of its own request type arrives. Refresh rebuilds both
 * turn bookmarks from the friend list, or from a cached random opponent when offline. Static flags
 * keep login-time setup to one run per login until NotifyLogout clears them. Friend-list,
 * game-update and response events arrive through static delegates added in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using System;

public class Lobby : TankMenu
{
	/// <summary>
	/// Becomes true once a Facebook friend load has answered, successful or not, so later Facebook
	/// taps can open the window without loading again. Static, so it outlives this menu instance;
	/// NotifyLogout clears it.
	/// </summary>
	public static bool wasFacebookFriendsSynchronized = false;
	/// <summary>
	/// Static guard so OnLoad does the first-entry work (friend list load, window reset, start ad)
	/// only once per login; NotifyFirstLogin sets it and NotifyLogout clears it.
	/// </summary>
	private static bool wasInitialized = false;
	
	/// <summary>
	/// Records which kind of invitation is pending, because nick, mail and random invitations share
	/// one response handler and error mapping.
	/// </summary>
	private enum InvitationType
	{
		Nick,
		Mail,
		Random
	}
	
	/// <summary>
	/// Kind of the invitation last sent; OnInviteFriendResponse reads it to pick the input field to
	/// reset and OnInviteError reads it to pick the message.
	/// </summary>
	private InvitationType currentInvitation;
	
	/// <summary>
	/// Tap points reported by the Tapjoy plugin and waiting to be added to the player's cash; reset
	/// to 0 only after the cash is synchronized with the server.
	/// </summary>
	public static int TapjoyCash = 0;
	/// <summary>
	/// Cached offline opponent list, built once by CreateOfflinePlayers so the same random opponent
	/// comes back on every refresh.
	/// </summary>
	private static TankPlayer[] offlinePlayers = null;
	
	/// <summary>
	/// Set only by nick and mail invitations, not by random ones, and cleared in
	/// OnInviteFriendResponse.
	/// </summary>
	private bool blockRefresh = false;
	
	#region Variables
	//ELEMENTY BOX 
	
	public LobbyBookmark YourTurnBookmark;
	/// <summary>
	/// Bookmark listing opponents for whom CanStartGame returns false.
	/// </summary>
	public LobbyBookmark TheirTurnBookmark;
	/// <summary>
	/// Holds the invitation controls; only its Initialize and FitToResoulution are used here.
	/// </summary>
	public LobbyInvitationBookmark InvitationBookmark;
		
	#endregion
	
	/// <summary>
	/// Handlers go on static events, which would keep calling this object after it is gone unless
	/// OnDestroy takes the same three off again.
	/// </summary>
	public void Awake()
	{
		base.Awake();
		SFSAPIData.delegateFriendListChanged += OnFriendListChanged;
		SFSAPIExtensionResponses.onRequestResponse += OnAnyResponse;
		SFSAPIExtensionResponses.onGameUpdateReceived += OnGameUpdated;
	}
	
	/// <summary>
	/// Mirrors Awake one for one; a handler left on a static event would still fire into the
	/// destroyed menu.
	/// </summary>
	public void OnDestroy()
	{
		base.OnDestroy();
		SFSAPIData.delegateFriendListChanged -= OnFriendListChanged;
		SFSAPIExtensionResponses.onRequestResponse -= OnAnyResponse;
		SFSAPIExtensionResponses.onGameUpdateReceived -= OnGameUpdated;
	}
	
#region Menu
	/// <summary>
	/// Only removes itself when a poke response comes in; the result of the poke is not read.
	/// </summary>
	private void OnPokeRequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		if (type != RequestType.REQUEST_POKE)
			return;	
		
		SFSAPIExtensionResponses.onRequestResponse -= OnPokeRequestResponse;
	}
	
	/// <summary>
	/// Three outcomes: timeout hides the loader only; "m" equal to 1 loads the world scene and
	/// hides the loader once the scene is in; anything else leaves the player in the lobby with an
	/// info dialog.
	/// </summary>
	private void OnStartGameRequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		if (type != RequestType.REQUEST_START_GAME)
			return;	
		
		SFSAPIExtensionResponses.onRequestResponse -= OnStartGameRequestResponse;
		
		// A timed-out response is not read for parameters, so the method returns before GetByte.
		if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT)
		{
			Loading.Instance.Hide(TankLoading.StartGame);
			return;
		}
		
		// The match flag is read only for non-timeout responses; other error codes still reach
		// this line.
		byte matchResult = parameters.GetByte("m");
		
		// When 1, the loader stays up through the scene load and is hidden in the load callback,
		// so the player never sees the lobby between states.
		if (matchResult == 1)
		{
			SceneManager.Instance.LoadSceneAsync("WorldScene", (oldScene, newScene) =>
			{
				Loading.Instance.Hide(TankLoading.StartGame);
			});
			return;
		}
		
		// The game could not start, so the enemy game is marked as started and the lobby is
		// rebuilt to move that opponent to the matching bookmark.
		Loading.Instance.Hide(TankLoading.StartGame);
		GameManager.CurrentEnemy.Game.NotifyEnemyStartedGame();
		Refresh(false);
		ShowInfoDialog(LanguageManager.Instance.Text[274]);
	}


	/// <summary>
	/// Maps a failed invitation to a dialog. Random shows one message for any status. Nick and Mail
	/// map status 1 and 2 to their own messages, and any other status, including the 0 passed for
	/// transport errors, shows nothing.
	/// </summary>
	private void OnInviteError(InvitationType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, byte status)
	{
		string message = null;
	
		// Random ignores status and errorCode alike.
		if (type == InvitationType.Random)
		{
			message = LanguageManager.Instance.Text[165];
		}
		else if (type == InvitationType.Nick)
		{
			// Example: a nick invite answered with "s" = 2 shows text 163; with "s" = 5 no dialog
			// appears.
			switch(status)
			{
			case 1:
				message = LanguageManager.Instance.Text[162];
				break;
			case 2:
				message = LanguageManager.Instance.Text[163];
				break;
			default:
				break;
			}
		}
		else if (type == InvitationType.Mail)
		{
			// Status 1 shares its message with the nick case; status 2 has a mail-specific
			// message.
			switch(status)
			{
			case 1:
				message = LanguageManager.Instance.Text[162];
				break;
			case 2:
				message = LanguageManager.Instance.Text[160];
				break;
			default:
				break;
			}
		}
		
		// Unmapped statuses leave message null and the failure stays silent.
		if (message != null)
		{
			ShowInfoDialog(message);
		}
	}
	
	/// <summary>
	/// True from the moment a tweet is sent until the app resumes; OnApplicationPause uses it to
	/// take down the invite loader if the user comes back from the Twitter flow.
	/// </summary>
	private bool waitingForTwitterInvite = false;
	
	/// <summary>
	/// One-shot callback: removes itself first, so a second post answer cannot reach it, then hides
	/// the invite loader.
	/// </summary>
	private void OnTwitterPosted(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode)
	{
		SFSAPISocialRequestsAndResponses.onTwitterPostDelegate -= OnTwitterPosted;
		Loading.Instance.Hide(TankLoading.FriendInviting);
		
		// A duplicate status and other failures get different dialogs; an invalid Twitter login
		// gets none.
		if (success == false)
		{
			if (errorCode == SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_STATUS_IS_A_DUPLICATE)
			{
				ShowInfoDialog(LanguageManager.Instance.Text[157]);
			}
			else if (errorCode == SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_INVALID_LOGIN)
			{
				//nic
			}
			else
			{
				ShowInfoDialog(LanguageManager.Instance.Text[158]);
			}
		}
		else
		{
			// The server is told about the Twitter invite only after the post succeeded.
			SFSAPIExtensionRequests.InviteByTwitter();
			ShowInfoDialog(LanguageManager.Instance.Text[156]);
		}
	}
	
	/// <summary>
	/// Stamps the opponent's last change time, marks their game as started or first game finished
	/// depending on whether game data came along, then schedules a lobby rebuild.
	/// </summary>
	private void OnGameUpdated(string uuid, SFSObject gameData, SFSObject friendPlayerInfo)
	{
		// Looks the player up by uuid; the stamp is set before the game state changes.
		TankPlayer.GetPlayerForUUID(uuid).LastChangeTime = DateTime.Now;
		
		if (gameData == null)
		{
			//znaczy ze tylko on poszedl dalej
			PlayerGame.NotifyEnemyStartedGame(uuid);
		}
		else
		{
			PlayerGame.NotifyEnemyFinishFirstGame(uuid);
		}
		
		// The refresh is deferred by 0.12 on the scheduler instead of running inside the network
		// callback.
		Scheduler.Instance.AddTask(0.12f, ()=>
		{
			Refresh(false);
		});
	}
	
	/// <summary>
	/// On resume, an unanswered Twitter invite loader is hidden so the lobby is not left blocked
	/// after the user returns from outside the app.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		base.OnApplicationPause(pause);
		
		if (pause == false)
		{
			if (waitingForTwitterInvite == true)
			{
				Loading.Instance.Hide(TankLoading.FriendInviting);
				waitingForTwitterInvite = false;
			}
		}
	}
	
	/// <summary>
	/// Bookmarks are initialized before FitToResolution so the invitation bookmark and sliders are
	/// fitted with their final content.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		YourTurnBookmark.Initialize();
		TheirTurnBookmark.Initialize();
		InvitationBookmark.Initialize();
		// Changes the camera only for the duration of the fit; see FitToResolution.
		FitToResolution();
		SetSlidersEnabled(true, true);
	}
	
	/// <summary>
	/// First load after login fetches the friend list, or builds the offline list, resets the
	/// window and may show the start ad; later loads refresh only when OnLoadCounter is 1 and
	/// scroll to the start. Player info, texts and the deleted-friends notice run every time.
	/// </summary>
	public override void OnLoad()
	{
		base.OnLoad();
		
		// The online path does not call Refresh here; the friend sync response refreshes once the
		// list arrives.
		if (wasInitialized == false)
		{
			if (OfflineMode.IsOffline == true)
			{
				Refresh(true);
			}
			else
			{
				LoadFriendsList();
			}
			
			wasInitialized = true;
			
			// Puts the scroll window at its minimum, the top of the list, for a fresh lobby.
			Window.MoveToPositionImmediately(Window.Minimum);
			
			// The start ad is skipped on the very first run of the application and shown at most
			// once per run in the lobby, tracked by AdsCounter.
			if (AdsCounter.IsApplicationRunFirstTime == false &&
			    AdsCounter.WasAdsShownIsLobby == false)
			{
				AdsManager.Instance.ShowAd("on_game_start");
				AdsCounter.WasAdsShownIsLobby = true;
			}
		}
		else
		{
			// Rebuilds only when OnLoadCounter is 1; other counts reuse the bookmark content
			// already built.
			if (OnLoadCounter == 1)
			{
				Refresh(true);
			}
			
			MoveScrollableWindowToBegin();
		}
		
		// Runs on every load, so friends who removed this player are reported each time the lobby
		// opens, not only on first entry.
		FillPlayerInfo();
		Translate();
		CheckDeletedByFriends();
	}
	
	public override void OnUnload()
	{
		base.OnUnload();
	}

	/// <summary>
	/// Every event is passed to all three processors in order; each checks element names itself, so
	/// one event can trigger more than one action.
	/// </summary>
	public override void OnMenuEvent(MenuElement element, MenuEvent evt)
	{
		ProcessTankMenuEvent(element, evt);
		ProcessLobbyElementsEvent(element, evt);
		ProcessInvitationEvent(element, evt);
	}
	
	/// <summary>
	/// Events no element handled: while a loader is shown they are ignored, and Back asks for
	/// confirmation and quits on button 0.
	/// </summary>
	public override void OnUncaughtEvent(MenuEvent evt)
	{
		if (Loading.Instance.IsEnabled == true)
		{
			return;
		}
		
		if (evt.Type == MenuEventType.Back)
		{
			ShowDialog(LanguageManager.Instance.Text[321], delegate(DialogWindow dialog, int button)
			{
				if (button == 0)
				{
					Application.Quit();
				}
			}, new int[]{ 0, 1 });
		}
	}
	
	/// <summary>
	/// After a language change the texts differ in size, so bookmarks are re-initialized and
	/// refitted, and both input fields re-render their text.
	/// </summary>
	public override void AfterTranslation(Language language)
	{
		Refresh(false);
		RefreshTankMenu();
		YourTurnBookmark.Initialize();
		TheirTurnBookmark.Initialize();
		InvitationBookmark.Initialize();
		FitToResolution();
		
		Elements["EmailInput"].GetComponent<InputField>().RefreshText();
		Elements["NickInput"].GetComponent<InputField>().RefreshText();
	}
	
	/// <summary>
	/// Resets the scroll window to the top before this menu is drawn as a transition target.
	/// </summary>
	public override void BeforeRenderMenuAsDestination(bool upDirection)
	{
		Window.MoveToPositionImmediately(Window.Minimum);
	}
	
	/// <summary>
	/// Clears both login-scoped flags so the next OnLoad reloads friends and the next Facebook
	/// invite loads friends again.
	/// </summary>
	public static void NotifyLogout()
	{
		wasInitialized = false;
		wasFacebookFriendsSynchronized = false;
	}
	
	/// <summary>
	/// Shows the lobby loader, then subscribes before sending so the friend list answer cannot
	/// arrive unhandled; OnSynchronizeFriendsResponse hides the loader at the end of its chain.
	/// </summary>
	public void LoadFriendsList()
	{
		Loading.Instance.Show(TankLoading.LobbyLoading, 1, LanguageManager.Instance.Text[276]);
		
		// Must come before LoadFriendList for the handler to see the response.
		SFSAPIExtensionResponses.onRequestResponse += OnSynchronizeFriendsResponse;
		SFSAPIExtensionRequests.LoadFriendList();
	}
	
	/// <summary>
	/// Used on first login: draws what is known now, asks for the friend list without the loader
	/// and the sync handler, and sets the guard so OnLoad skips its first-entry path.
	/// </summary>
	public void NotifyFirstLogin()
	{
		Refresh(false);
		SFSAPIExtensionRequests.LoadFriendList();
		wasInitialized = true;
	}
	
	/// <summary>
	/// Partitions opponents by CanStartGame into the two bookmarks, re-lays out the window and
	/// scroll bounds, and jumps to the top when asked or when a bookmark has just appeared.
	/// </summary>
	public void Refresh(bool changeWindowPosition)
	{
		// Visibility before the update is saved so a bookmark that goes from hidden to shown can
		// be detected below.
		bool yourTurnWasVisible = YourTurnBookmark.IsVisible;
		bool theirTurnWasVisible = TheirTurnBookmark.IsVisible;
		
		TankPlayer[] opponents = GetOpponents();
		
		// Set while a nick or mail invitation is pending, so friend list events do not rebuild the
		// bookmarks mid-request. The invitation response clears it.
		if (blockRefresh == true)
			return;
		
		// Each opponent lands in exactly one bookmark: CanStartGame true goes to YourTurn, false
		// to TheirTurn.
		TankPlayer[] yourTurnPlayers = System.Array.FindAll(opponents, (opponent) =>
		                                              {
			return opponent.Game.CanStartGame();
		});
		TankPlayer[] theirTurnPlayers = System.Array.FindAll(opponents, (opponent) =>
		                                              {
			return !opponent.Game.CanStartGame();
		});
		
		YourTurnBookmark.SetPlayers(yourTurnPlayers);
		TheirTurnBookmark.SetPlayers(theirTurnPlayers);
		
		Window.EmplaceElements();
		RecalculateScrollBounds();
		MenuManager.RetrieveElements();
		
		// Example: with changeWindowPosition false, YourTurn hidden before and now showing one
		// opponent, the window still jumps to the top so the new section is seen.
		if (changeWindowPosition == true || (yourTurnWasVisible == false && YourTurnBookmark.IsVisible == true) || (theirTurnWasVisible == false && TheirTurnBookmark.IsVisible == true))
		{
			Window.MoveToPositionImmediately(Window.Minimum);
		}
		
		// After layout both bookmarks are pinned at local x 0.07; only x is overwritten, y and z
		// come from the layout.
		Vector3 yourTurnPosition = YourTurnBookmark.transform.localPosition;
		yourTurnPosition.x = 0.07f;
		YourTurnBookmark.transform.localPosition = yourTurnPosition;
		
		Vector3 theirTurnPosition = TheirTurnBookmark.transform.localPosition;
		theirTurnPosition.x = 0.07f;
		TheirTurnBookmark.transform.localPosition = theirTurnPosition;
	}
	
	/// <summary>
	/// Centers the menu on the camera, fits inputs and sliders, then puts the camera back where it
	/// was.
	/// </summary>
	private void FitToResolution()
	{
		// Saved first and restored last, so the camera ends where it started whatever the fitting
		// steps do to it.
		Vector3 cameraPosition = MenuCamera.transform.position;
		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, gameObject, PositionHelper.Center, Axis.X, Axis.Y);
		InvitationBookmark.FitToResoulution();
		FitInputsToResolution();
		FitSlidersToResolution();
		EmplaceSliders(true);
		MenuCamera.transform.position = cameraPosition;
	}
		
	/// <summary>
	/// Each input's touch area is rebuilt from its parent's rendered bounds, so taps match the
	/// resized background.
	/// </summary>
	private void FitInputsToResolution()
	{		
		Elements["NickInput"].GenerateTouchbox(Elements["NickInput"].transform.parent.renderer.bounds);
	  	Elements["EmailInput"].GenerateTouchbox(Elements["EmailInput"].transform.parent.renderer.bounds);
	}
	
	#endregion
	
	#region Events
	
	/// <summary>
	/// Element names decide the action: prefixes for per-opponent buttons, full names for the two
	/// add-more buttons, and each acts only on a special event with value 2.
	/// </summary>
	private void ProcessLobbyElementsEvent(MenuElement element, MenuEvent evt)
	{
		// The play, poke and delete buttons sit under a LobbyElement parent that carries the
		// opponent they act on.
		if (element.name.StartsWith("LobbyButtonM") == true)
		{
			if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
			{
				OnPlayClicked(element.transform.parent.GetComponent<LobbyElement>().Player);
			}
		}
		
		if (element.name.StartsWith("LobbyButtonT") == true)
		{
			if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
			{
				OnPokeClicked(element.transform.parent.GetComponent<LobbyElement>());
			}
		}
		
		if (element.name.StartsWith("DeleteButton") == true)
		{
			if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
			{
				OnDeleteClicked(element.transform.parent.GetComponent<LobbyElement>());
			}
		}
		
		if (element.name == "AddMoreButtonM")
		{
			if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
			{
				OnAddMoreClicked(true);
			}
		}
		
		if (element.name == "AddMoreButtonT")
		{
			if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
			{
				OnAddMoreClicked(false);
			}
		}
	}
	
	/// <summary>
	/// Routes the invitation buttons and runs both managed input fields on every event, so their
	/// open and close states are tracked even for events meant for other elements.
	/// </summary>
	private void ProcessInvitationEvent(MenuElement element, MenuEvent evt)
	{
		if (element.name == "FacebookInvitationButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			OnInviteByFacebook();
		}
		
		if (element.name == "TwiterInvitationButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			OnInviteByTwitter();
		}
		
		if (element.name == "SmsInvitationButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			OnInviteBySms();
		}
		
		// The random invite button and OneElementButtonM both start a random invitation.
		if (element.name == "RandomInvitationButton" || element.name == "OneElementButtonM")
		{
			if (evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
			{
				OnRandom();
			}
		}
		
		// Opening the bottom slider is deferred by 2 frames on the scheduler rather than done
		// inside this event.
		if (element.name == "OneElementButtonT" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			Scheduler.Instance.AddTaskAtFrame(2, ()=>
			                                  {
				OpenSlider("BottomSlider");
			});
		}
		
		
		// ProcessThisInput sees every event; None means this event did not touch the e-mail input.
		ManagedInputField.Operation emailOperation = ((ManagedInputField)Elements["AdvanceEmailInvite"]).ProcessThisInput(MenuManager, element, evt);
		
		if (emailOperation != ManagedInputField.Operation.None)
		{
			// Closing or OK with text sends the invitation; closing empty resets the field to its
			// idle look with scale 1.1; opening clears the placeholder text and sets scale 1 for
			// editing.
			if ((emailOperation == ManagedInputField.Operation.Closed || emailOperation == ManagedInputField.Operation.OkButton) && !string.IsNullOrEmpty(((InputField)Elements["EmailInput"]).Text))
			{
				OnInviteByMail(((InputField)Elements["EmailInput"]).Text);
			}
			else if (emailOperation == ManagedInputField.Operation.Closed && string.IsNullOrEmpty(((InputField)Elements["EmailInput"]).Text))
			{
				((InputField)Elements["EmailInput"]).SetText(string.Empty);
				((ManagedInputField)Elements["AdvanceEmailInvite"]).FinishInput();
				((ManagedInputField)Elements["AdvanceEmailInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1.1f, 1.1f, 1.1f);
				((ManagedInputField)Elements["AdvanceEmailInvite"]).Inputs[0].ReplaceText.Commit();
			}
			else if (emailOperation == ManagedInputField.Operation.Open)
			{
				// Text 25 is treated as the field's placeholder and is cleared so the user does
				// not edit it.
				if (((InputField)Elements["EmailInput"]).Text == LanguageManager.Instance.Text[25] || string.IsNullOrEmpty(((InputField)Elements["EmailInput"]).Text))
				{
					((InputField)Elements["EmailInput"]).SetText(string.Empty);
				}
				
				((ManagedInputField)Elements["AdvanceEmailInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1f, 1f, 1f);
				((ManagedInputField)Elements["AdvanceEmailInvite"]).Inputs[0].ReplaceText.Commit();
			}
		}
		
		// Special value 3 on the field itself clears the placeholder or empty text the same way as
		// opening does.
		if (element.name == "EmailInput" && evt.Type == MenuEventType.Special && evt.SpecialValue == 3)
		{
			InputField emailInput = (InputField)Elements["EmailInput"];
			if (string.IsNullOrEmpty(emailInput.Text) || emailInput.Text == LanguageManager.Instance.Text[25])
			{
				emailInput.SetText(string.Empty);
			}
		}
		
		// Same handling as the e-mail input, without the placeholder check on opening.
		ManagedInputField.Operation nickOperation = ((ManagedInputField)Elements["AdvanceNickInvite"]).ProcessThisInput(MenuManager, element, evt);
		
		if (nickOperation != ManagedInputField.Operation.None)
		{
			if ((nickOperation == ManagedInputField.Operation.Closed || nickOperation == ManagedInputField.Operation.OkButton) && !string.IsNullOrEmpty(((InputField)Elements["NickInput"]).Text))
			{
				OnInviteByNick(((InputField)Elements["NickInput"]).Text);
			}
			else if (nickOperation == ManagedInputField.Operation.Closed && string.IsNullOrEmpty(((InputField)Elements["NickInput"]).Text))
			{				
				((InputField)Elements["NickInput"]).SetText(string.Empty, false, true);
				((ManagedInputField)Elements["AdvanceNickInvite"]).FinishInput();
				((ManagedInputField)Elements["AdvanceNickInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1.1f, 1.1f, 1.1f);
				((ManagedInputField)Elements["AdvanceNickInvite"]).Inputs[0].ReplaceText.Commit();
			}
			else if (nickOperation == ManagedInputField.Operation.Open)
			{		
				((ManagedInputField)Elements["AdvanceNickInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1f, 1f, 1f);
				((ManagedInputField)Elements["AdvanceNickInvite"]).Inputs[0].ReplaceText.Commit();
			}
		}
		
		// Text 26 plays the placeholder role for the nick field.
		if (element.name == "NickInput" && evt.Type == MenuEventType.Special && evt.SpecialValue == 3)
		{
			InputField nickInput = (InputField)Elements["NickInput"];
			if (string.IsNullOrEmpty(nickInput.Text) || nickInput.Text == LanguageManager.Instance.Text[26])
			{
				nickInput.SetText(string.Empty);
			}
		}
	}
	
	#endregion
	
	#region Receiving all friends
	
	/// <summary>
	/// Offline returns the cached random opponent; online builds fresh players from the server
	/// friend list on each call.
	/// </summary>
	private TankPlayer[] GetOpponents()
	{
		if (OfflineMode.IsOffline == true)
		{
			return CreateOfflinePlayers();
		}
		else
		{
			return GetPlayersFromServer();
		}
	}
	
	/// <summary>
	/// Built once and kept in a static field, so every refresh and every lobby instance sees the
	/// same opponent with its changed turn state.
	/// </summary>
	private TankPlayer[] CreateOfflinePlayers()
	{
		if (offlinePlayers == null)
		{
			// Exactly one offline opponent, set to MyTurn so it appears in the YourTurn bookmark.
			int count = 1;
			offlinePlayers = new TankPlayer[count];
			
			for (int i = 0; i < count; i++)
			{
				offlinePlayers[i] = TankPlayer.CreateRandom();
				offlinePlayers[i].Game.Turn = GameTurn.MyTurn;
			}
		}
		
		return offlinePlayers;
	}
	
	/// <summary>
	/// One TankPlayer per friend, in the enumeration order of the friend dictionary's values; an
	/// empty friend list gives an empty array.
	/// </summary>
	private TankPlayer[] GetPlayersFromServer()
	{
			// Sized from Count so the index fills it exactly.
			TankPlayer[] players = new TankPlayer[SFSAPIData.FriendList.Count];
			
			int i = 0;
			foreach (SFSAPIFriend friend in SFSAPIData.FriendList.Values)
			{
				players[i++] = new TankPlayer(friend);
			}
			
			return players;
	}
	#endregion
	
	/// <summary>
	/// Scroll range runs from the bottom of the top slider background to the top of the bottom
	/// slider background, lifted by 0.7 × 0.02 = 0.014 of the camera width.
	/// </summary>
	private void RecalculateScrollBounds()
	{
		Vector3 additionOffset = new Vector3(0f, 0.02f * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x, 0f);
		Window.SetMinimumAndMaximumWithPosition(PositionHelper.GetPosition(Elements["TopSlider"].transform.FindChild("Background").gameObject, PositionHelper.Bottom), PositionHelper.GetPosition(Elements["BottomSlider"].transform.FindChild("Background").gameObject, PositionHelper.Top) + 0.7f * additionOffset);
		// Allowed overscroll is half the camera height over the window length; example: height 10
		// and length 20 give 0.25.
		Window.MaxPositionOutOfRange = 0.5f * PositionHelper.GetSize(MenuCamera).y / Window.Length;
	}
	
	#region On Events
	
	/// <summary>
	/// Shows one dialog for friends who removed this player, clears the list so it appears only
	/// once, then refreshes and hides the lobby loader.
	/// </summary>
	private void CheckDeletedByFriends()
	{
		if (SFSAPIData.DeletedFriends.Count > 0)
		{
			string message;
			if (SFSAPIData.DeletedFriends.Count == 1)
			{
				message = LanguageManager.Instance.Text[247].Replace("[NAME]", SFSAPIData.DeletedFriends[0]);
			}
			else
			{
				// Example with A, B, C: the loop runs for i 0 and 1 and gives "A, B", and C fills
				// [NAME]. With seven names it stops after the fourth, giving "A, B, C, D", and [X]
				// gets 7.
				string names = string.Empty;
				for (int i = 0; i < SFSAPIData.DeletedFriends.Count - 1; i++)
				{
					names += SFSAPIData.DeletedFriends[i];
					if (i == 3)
						break;
					
					if (i != SFSAPIData.DeletedFriends.Count - 2)
						names += ", ";
				}
				// Up to five names use text 248; more use text 249, which also shows the total
				// count.
				if (SFSAPIData.DeletedFriends.Count <= 5)
				{
					message = LanguageManager.Instance.Text[248].Replace("[NAME]", SFSAPIData.DeletedFriends[SFSAPIData.DeletedFriends.Count - 1]).Replace("[SURRENDERED]", names);
				}
				else
				{
					message = LanguageManager.Instance.Text[249].Replace("[NAME]", SFSAPIData.DeletedFriends[SFSAPIData.DeletedFriends.Count - 1]).Replace("[SURRENDERED]", names).Replace("[X]", string.Empty + SFSAPIData.DeletedFriends.Count);
				}
			}
			// Dialog shows button 2 only and the callback does nothing.
			MainMenuManager.Instance.ShowDialog(1, message, delegate(DialogWindow dialog, int button) {}, new int[]{ 2 });
			SFSAPIData.DeletedFriends.Clear();
			Refresh(true);
			Loading.Instance.Hide(TankLoading.LobbyLoading);
		}
	}
	
	/// <summary>
	/// Starts the Tapjoy step of the login chain: query points, add them as cash, then continue
	/// with onFinish.
	/// </summary>
	private void SynchronizeTapjoyCash(ActionDelegate onFinish)
	{
		// The tap points earned on the offer wall are asked for first: they are the cash to add.
		TapjoyPlugin.GetTapPoints((int points) =>
		{
			TapjoyCash = points;
			AddTapjoyCash(onFinish);
		});
	}
	
	/// <summary>
	/// Points are added to cash, synchronized, and spent on the Tapjoy side only after the server
	/// confirmed, so they are never spent without being credited.
	/// </summary>
	private void AddTapjoyCash(ActionDelegate onFinish)
	{
		if (TapjoyCash > 0)
		{
			// Cash is raised locally before the server call.
			CurrentPlayer.Cash += TapjoyCash;
			CurrentPlayer.Synchronize((bool successed, SFSAPIExtensionResponses.ExtensionResponseErrorCode obj) =>
			{
				if (successed == true)
				{
					// Spending and zeroing run only on a successful synchronize, and onFinish runs
					// only then.
					TapjoyPlugin.SpendTapPoints(TapjoyCash);
					TapjoyCash = 0;
					if (onFinish != null)
					{
						onFinish();
					}
				}
			});
		}
		else
		{
			// No points to add, so the chain moves straight on.
			onFinish();
		}
	}
	
	/// <summary>
	/// Handles the friend list answer: sets the server clock, then runs the login chain in a fixed
	/// order, each step starting in the previous one's callback, and only at the end hides the
	/// loaders and refreshes.
	/// </summary>
	private void OnSynchronizeFriendsResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		if (type != RequestType.REQUEST_SYNCHRONIZE_FRIEND_LIST)
			return;
		
		{
			if (parameters.ContainsKey(SFSAPIExtensionResponses.SERVER_TIME))
			{
				long timestamp = parameters.GetLong(SFSAPIExtensionResponses.SERVER_TIME);
				// The server time is milliseconds since the Unix epoch; for example 1000 gives one
				// second past midnight of the epoch's first day.
				DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddMilliseconds(timestamp);
				ServerTimer.Instance.SetCurrentServerTime(time);
			}
			else
			{
				object comp = new object();
				Loading.Instance.Show(comp, 1, "BLAD!!!!! PRZY LOGOWANIU NIE PRZESLANO CZASU SERWEROWEGO");
			}
			
			// Order: player data, game sync, login bonus, Tapjoy cash, gameplay balance, then UI.
			// Balance loads last, and the lobby refresh waits for it.
			CurrentPlayer.Initialize(() =>
			                         {
				GameManager.SynchronizeWithServer((successed, obj) =>
				                                  {
					GameManager.SynchronizeLoginBonus(() =>
					                                  {
						SynchronizeTapjoyCash(() =>
						                      {
							Balance.LoadGameplayBalance(SFSAPIBalance.CurrentGameplayBalanceVersion, () =>
							                            {
								FillPlayerInfo();
								Loading.Instance.Hide(TankLoading.Logging);
								Loading.Instance.Hide(TankLoading.LobbyLoading);
								Refresh(false);
								
								if (AssetBundleLoader.ShouldShowErrorWindow == true)
								{
									AssetBundleLoader.ShouldShowErrorWindow = false;
									ShowInfoDialog(LanguageManager.Instance.Text[411]);
								}
							});
						});
					});
				});
			});
			
			// Removal runs right after the chain is started, not after it finishes.
			SFSAPIExtensionResponses.onRequestResponse -= OnSynchronizeFriendsResponse;
		}
	}
	
	/// <summary>
	/// Shared answer for nick, mail and random invitations: reports failures, resets the input that
	/// was used, lifts the refresh block, and on success opens play with the new friend on the next
	/// frame.
	/// </summary>
	private void OnInviteFriendResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		if (type != RequestType.REQUEST_INVITE_FRIEND)
			return;
		
		Loading.Instance.Hide(TankLoading.FriendInviting);
		
		bool result = true;
		
		SFSAPIExtensionResponses.onRequestResponse -= OnInviteFriendResponse;
		if (errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
		{
			OnInviteError(currentInvitation, errorCode, 0);
			result = false;
		}
		else
		{
			// Any non-zero "s" is an invitation failure, even when the transport reported no
			// error.
			byte status = parameters.GetByte("s");
			if (status != 0)
			{
				OnInviteError(currentInvitation, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, status);
				result = false;
			}
		}

		// Random invitations used no input field, so neither branch runs for them.
		if (currentInvitation == InvitationType.Mail)
		{
			((InputField)Elements["EmailInput"]).SetText(string.Empty);
			((ManagedInputField)Elements["AdvanceEmailInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1.1f, 1.1f, 1.1f);
			((ManagedInputField)Elements["AdvanceEmailInvite"]).FinishInput();
		}
		else if (currentInvitation == InvitationType.Nick)
		{
			((InputField)Elements["NickInput"]).SetText(string.Empty); 
			((ManagedInputField)Elements["AdvanceNickInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1.1f, 1.1f, 1.1f);
			((ManagedInputField)Elements["AdvanceNickInvite"]).FinishInput();
		}
		
		// Cleared on success and failure alike, so bookmark rebuilds are allowed again.
		blockRefresh = false;
		if (result == true)
		{
			// On success the "d" object carries the new friend's uuid under "u".
			ISFSObject friendRoom = parameters.GetSFSObject("d");
			string uuid = friendRoom.GetUtfString("u");
			
			// Play starts one frame later so the player for this uuid can be looked up after this
			// handler returns.
			Scheduler.Instance.AddTaskAtFrame(1, () =>
			                                  {
				OnPlayClicked(TankPlayer.GetPlayerForUUID(uuid));
			});
		}
	}
	
	private void OnAnyResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		
	}
	
	/// <summary>
	/// Prepares the game against this opponent and shows the start loader; offline or on the
	/// enemy's turn the world scene loads directly, otherwise the server must first confirm a
	/// start.
	/// </summary>
	private void OnPlayClicked(TankPlayer player)
	{
		GameManager.InitializeGameWithEnemy(player);
		
		Loading.Instance.Show(TankLoading.StartGame, 1, LanguageManager.Instance.Text[277]);
		
		// Only an online game where it is not the enemy's turn needs the start request.
		if (OfflineMode.IsOffline == true || player.Game.Turn == GameTurn.EnemyTurn)
		{
			SceneManager.Instance.LoadSceneAsync("WorldScene", (oldScene, newScene) =>
			                                     {
				Loading.Instance.Hide(TankLoading.StartGame);
			});
		}
		else
		{
			SFSAPIExtensionResponses.onRequestResponse += OnStartGameRequestResponse;
			SFSAPIExtensionRequests.StartGame(player.UUID);
		}
	}
	
	/// <summary>
	/// Sends a poke when allowed and updates the button; otherwise plays an error sound and shows
	/// the remaining wait as hours, minutes and seconds.
	/// </summary>
	private void OnPokeClicked(LobbyElement button)
	{
		TankPlayer player = button.Player;
		
		if(button.Player.CanBePoked)
		{
			SoundManager.Instance.PlaySound("Poke");
			SFSAPIExtensionResponses.onRequestResponse += OnPokeRequestResponse;
			SFSAPIExtensionRequests.Poke(button.Player.UUID);
			button.Player.SetPokeSent();
			button.RefreshPlayText();
		}
		else
		{
			var pokeTime = player.TimeToPoke;
			
			// TimeSpan.Hours ignores whole days, so exactly 24 hours would show as 0 hours; taking
			// one second off shows 23, 59 and 59.
			if (pokeTime.TotalSeconds == 24 * 60 * 60)
			{
				pokeTime = pokeTime.Subtract(TimeSpan.FromSeconds(1));
			}
			
			SoundManager.Instance.PlaySound("Error");
			string message = LanguageManager.Instance.Text[150];
			
			message = message.Replace("[X]", pokeTime.Hours.ToString());
			message = message.Replace("[Y]", pokeTime.Minutes.ToString());
			message = message.Replace("[Z]", pokeTime.Seconds.ToString());
			ShowInfoDialog(message);
		}
	}
	
	/// <summary>
	/// Captures the player before the dialog so the delete request targets the tapped opponent;
	/// button 0 confirms.
	/// </summary>
	private void OnDeleteClicked(LobbyElement lobbyButton)
	{
		TankPlayer player = lobbyButton.Player;
		
		MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[152], (DialogWindow dialog, int button) =>
		                                    {
			if (button == 0)
			{
				SFSAPIExtensionResponses.onRequestResponse += OnDeleteFriendResponse;
				SFSAPIExtensionRequests.DeleteFriend(player.UUID);
			}
		}, new int[]{ 0, 1 });
	}
	
	/// <summary>
	/// On status 0 the friend is animated out of both bookmarks with input blocked, and the lobby
	/// is rebuilt when the animations call back.
	/// </summary>
	private void OnDeleteFriendResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		if (type != RequestType.REQUEST_DELETE_FRIEND)
			return;
		
		SFSAPIExtensionResponses.onRequestResponse -= OnDeleteFriendResponse;
		
		if (errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
		{
			OnDeleteError(currentInvitation, errorCode, 0);
		}
		else
		{
			// Reads "u" and "n" for every status.
			byte status = parameters.GetByte("s");
			string uuid = parameters.GetUtfString("u");
			string nick = parameters.GetUtfString("n");
			
			// Status 0 removes the friend, status 1 is ignored silently, and any other status goes
			// to OnDeleteError.
			if (status == 0)
			{
				Player.ClearLastChangeTime(uuid);
				
				// Input stays blocked until a bookmark calls afterAnimations.
				MenuManager.BlockInput = true;
				ActionDelegate afterAnimations = () =>
				{
					MenuManager.BlockInput = false;
					Refresh(false);
				};
				YourTurnBookmark.DeleteFriend(uuid, afterAnimations);
				TheirTurnBookmark.DeleteFriend(uuid, afterAnimations);
			}
			else if (status != 1)
			{
				OnDeleteError(currentInvitation, SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, status);
			}
		}
	}
	
	private void OnDeleteError(InvitationType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, byte status)
	{
	}
	
	/// <summary>
	/// Blocks input while the chosen bookmark expands; the callback unblocks input and rebuilds the
	/// lobby.
	/// </summary>
	private void OnAddMoreClicked(bool myTurn)
	{
		ActionDelegate afterAnimations = () =>
		{
			MenuManager.BlockInput = false;
			Refresh(false);
		};
		
		MenuManager.BlockInput = true;
		
		if (myTurn == true)
		{
			YourTurnBookmark.Expand(afterAnimations);
		}
		else
		{
			TheirTurnBookmark.Expand(afterAnimations);
		}
	}
	
	/// <summary>
	/// Offline opens the Facebook window with no server call; online loads Facebook friends first
	/// when not yet loaded this login or when the server asks for a reload.
	/// </summary>
	private void OnInviteByFacebook()
	{
		if (OfflineMode.IsOffline == true)
		{
			OpenFacebookWindow();
		}
		else if (wasFacebookFriendsSynchronized == false || SFSAPIData.ShouldRefreshFacebookFriendList == true)
		{
			Loading.Instance.Show(TankLoading.FacebookSynchronize, 2, string.Empty);
			SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate += OnFacebookFriendsLoaded;
			SFSAPISocialRequestsAndResponses.FacebookLoadFriends();
		}
		else
		{
			OpenFacebookWindow();
		}
	}
	
	/// <summary>
	/// Marks friends as loaded even on failure, removes itself, and opens the window on success;
	/// only an invalid Facebook login gets a dialog.
	/// </summary>
	private void OnFacebookFriendsLoaded(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode, string message)
	{
		wasFacebookFriendsSynchronized = true;
		SFSAPISocialRequestsAndResponses.onFacebookFriendsLoadedDelegate -= OnFacebookFriendsLoaded;
		
		Loading.Instance.Hide(TankLoading.FacebookSynchronize);
		if (success == true)
		{
			OpenFacebookWindow();
		}
		else
		{
			if (errorCode == SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_INVALID_LOGIN)
			{
				ShowInfoDialog(LanguageManager.Instance.Text[120]);
			}
		}
	}
	
	/// <summary>
	/// Lists Facebook friends with no entry in FBIDtoUUID and opens the Facebook menu if any
	/// remain, or always when offline; otherwise explains why nothing is shown.
	/// </summary>
	private void OpenFacebookWindow()
	{
		List<TankFacebookFriend> facebookFriends = new List<TankFacebookFriend>(SFSAPIData.FacebookFriendList.Count);
		foreach (SFSAPIFacebookFriend friend in SFSAPIData.FacebookFriendList.Values)
		{
			// Friends whose FBID already maps to a game uuid are left out.
			if (!SFSAPIData.FBIDtoUUID.ContainsKey(friend.FBID))
			{
				facebookFriends.Add(new TankFacebookFriend(friend));
			}
		}
		
		if (facebookFriends.Count > 0 || OfflineMode.IsOffline == true)
		{
			TransitionManager.ChangeMenu("FacebookMenu");
		}
		else
		{
			if (SFSAPIFacebookInternal.IsInvalidUserLogged == true)
			{
				ShowInfoDialog(LanguageManager.Instance.Text[120]);
			}
			else
				ShowInfoDialog(LanguageManager.Instance.Text[166]);
		}
	}
	
	/// <summary>
	/// Builds the tweet from text 155 with the player's nick and the download link, asks for
	/// confirmation with the tweet shown, and on button 0 posts it with the loader up.
	/// </summary>
	private void OnInviteByTwitter()
	{
		string myUsername = SFSAPIData.Nick();
		string downloadLink = LanguageManager.Instance.Text[399];
		string alternativeMessage = LanguageManager.Instance.Text[155].Replace("[NICKNAME]", InputFieldValidation.Instance.hideNotAllowedCharacters(myUsername)).Replace("[DL_LINK]", downloadLink); 
		string tweet = LanguageManager.Instance.Text[155].Replace("[NICKNAME]", myUsername).Replace("[LINK_TW]", downloadLink); 
		
		// The dialog shows the exact tweet that will be posted.
		string question = LanguageManager.Instance.Text[154].Replace("[TWEET]", tweet);
		ShowDialog(question, delegate(DialogWindow sender, int button) 
		           {
			if (button == 0)
			{
				Loading.Instance.Show(TankLoading.FriendInviting, 2, string.Empty);
				
				SFSAPISocialRequestsAndResponses.onTwitterPostDelegate += OnTwitterPosted;
				SFSAPISocialRequestsAndResponses.TwitterPostStatusUpdate(tweet);
				waitingForTwitterInvite = true;
			}
		}, new int[]{ 0, 1 });
	}
	
	/// <summary>
	/// Sends the filled-in text 159 as an SMS and tells the server about the SMS invite without
	/// waiting for a result.
	/// </summary>
	private void OnInviteBySms()
	{
		string myUsername = SFSAPIData.Nick();
		string downloadLink = LanguageManager.Instance.Text[397];
		string tweet = LanguageManager.Instance.Text[159].Replace("[NICKNAME]", myUsername).Replace("[LINK_SMS]", downloadLink); 
		
		SmsSender.Instance.SendSMS(tweet);
		SFSAPIExtensionRequests.InviteBySMS();
	}
	
	/// <summary>
	/// Inviting one's own nick is rejected, ignoring case, with the field reset; otherwise bookmark
	/// rebuilds are blocked and the nick invite is sent.
	/// </summary>
	private void OnInviteByNick(string nick)
	{
		// Example: own nick "Tom" and input "tom" are treated as the same player.
		if (nick.Equals(SFSAPIData.Nick(), StringComparison.OrdinalIgnoreCase) == true)
		{
			((InputField)Elements["NickInput"]).SetText(string.Empty);
			((ManagedInputField)Elements["AdvanceNickInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1.1f, 1.1f, 1.1f);
			((ManagedInputField)Elements["AdvanceNickInvite"]).FinishInput();
			ShowInfoDialog(LanguageManager.Instance.Text[414]);
			return;
		}
		// Set before the request so friend list events arriving meanwhile do not rebuild the
		// bookmarks.
		blockRefresh = true;
		Loading.Instance.Show(TankLoading.FriendInviting, 2, string.Empty);
		
		currentInvitation = InvitationType.Nick;
		SFSAPIExtensionResponses.onRequestResponse += OnInviteFriendResponse;
		SFSAPIExtensionRequests.InviteByNick(nick);
	}
	
	/// <summary>
	/// Rejects the player's own address, ignoring case, and addresses that fail validation,
	/// resetting the field each time; only then blocks refreshes and sends the invite.
	/// </summary>
	private void OnInviteByMail(string email)
	{
		if (email.Equals(SFSAPIData.Email(), StringComparison.OrdinalIgnoreCase) == true)
		{
			((InputField)Elements["EmailInput"]).SetText(string.Empty);
			((ManagedInputField)Elements["AdvanceEmailInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1.1f, 1.1f, 1.1f);
			((ManagedInputField)Elements["AdvanceEmailInvite"]).FinishInput();
			ShowInfoDialog(LanguageManager.Instance.Text[414]);
			return;
		}
		
		// Validation runs after the self check, so the player's own address gets text 414 rather
		// than the invalid-address message.
		if (InputFieldValidation.Instance.emailValid(email) == false)
		{
			((InputField)Elements["EmailInput"]).SetText(string.Empty);
			((ManagedInputField)Elements["AdvanceEmailInvite"]).Inputs[0].ReplaceText.scale = new Vector3(1.1f, 1.1f, 1.1f);
			((ManagedInputField)Elements["AdvanceEmailInvite"]).FinishInput();
			ShowInfoDialog(LanguageManager.Instance.Text[161]);
			return;
		}
		
		Loading.Instance.Show(TankLoading.FriendInviting, 2, string.Empty);
		blockRefresh = true;
		currentInvitation = InvitationType.Mail;
		SFSAPIExtensionResponses.onRequestResponse += OnInviteFriendResponse;
		SFSAPIExtensionRequests.InviteByEmail(email);
	}
	
	/// <summary>
	/// Random invitations are refused once the friend list reaches the balance limit; this path
	/// does not set blockRefresh.
	/// </summary>
	private void OnRandom()
	{
		// Example: with a limit of 10, having 10 friends already blocks a random invite.
		if (SFSAPIData.FriendList.Count >= Balance.CurrentBalance.MaxFriendsToUseRandom)
		{
			ShowInfoDialog(LanguageManager.Instance.Text[164]);
			return;
		}
		
		Loading.Instance.Show(TankLoading.FriendInviting, 2, string.Empty);
		currentInvitation = InvitationType.Random;
		SFSAPIExtensionResponses.onRequestResponse += OnInviteFriendResponse;
		SFSAPIExtensionRequests.InviteRandom();
	}
	
	/// <summary>
	/// Rebuilds the lobby for friend additions and other changes without a deleted friend, forces
	/// an added non-automatch friend into the enemy's turn, and reports removals only while the
	/// lobby is the top menu.
	/// </summary>
	private void OnFriendListChanged(SFSAPIFriend addedFriend, SFSAPIFriend deletedFriend, bool isAutomatch)
	{
		// Any change without a deleted friend also hides the lobby loader.
		if (deletedFriend == null)
		{
			Refresh(true);
			Loading.Instance.Hide(TankLoading.LobbyLoading);	
		}
		
		// A friend added by invitation rather than automatch is set to the enemy's turn, then the
		// lobby is rebuilt again to place them.
		if (addedFriend != null)
		{
			Refresh(false);
			
			if (isAutomatch == false)
			{
				TankPlayer.GetPlayerForUUID(addedFriend.UUID).Game.Turn = GameTurn.EnemyTurn;
				Refresh(true);
			}
		}
		
		// The deleted-friends dialog is held back while another menu is on top; OnLoad shows it on
		// the next entry.
		if (MainMenuManager.Instance.TopMenuName == "Lobby")
		{
			CheckDeletedByFriends();
		}
	}
	
	/// <summary>
	/// Retries the friend list load with the sync handler subscribed again before the request.
	/// </summary>
	private void OnLoadingFriendsError(SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode)
	{
		SFSAPIExtensionResponses.onRequestResponse += OnSynchronizeFriendsResponse;
		SFSAPIExtensionRequests.LoadFriendList();
	}
#endregion
}
