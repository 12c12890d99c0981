/*
 * Drives the menu shown between battles. It offers up to three next opponents on the buttons
 * Enemy1 to Enemy3, a rotating promotional banner and a button back to the lobby. Initialize
 * collects friends whose game can start and asks the server for random opponents.
 * SetFeaturedPlayers merges those lists once, on the first OnLoad, into featuredEnemies, whose
 * order matches the buttons. The banner id is kept in PlayerPrefs. FindNextBanner and CheckBanner
 * step through ids until one is kept, then ShowAppropriateBanner and SetBannerLook draw it and
 * ProcessBannerButton runs its action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Sfs2X.Entities.Data;

public class FinalScreen : MenuEventCallback
{
	/// <summary>
	/// Current banner id, cast to BannerType and used as an index into colorsTable. It is saved in
	/// PlayerPrefs under lastBannerKey, so the rotation carries on across sessions.
	/// </summary>
	private int 		lastBannerId;
	private tk2dTextMesh bannerText1;
	private tk2dTextMesh bannerText2;
	
	public event ActionDelegate OnFinalScreenClosed;
	
	/// <summary>
	/// Friends whose existing game can start now, filled by CheckMyTurnEnemies during Initialize.
	/// SetFeaturedPlayers removes the first one it picks.
	/// </summary>
	private List<TankPlayer> 	myTurnEnemies;
	private List<TankPlayer> 	invitedEnemies;
	/// <summary>
	/// Opponents from the server's random-preview reply. FillPlayerButton and
	/// ProcessStartNextBattle test membership in this list to tell random opponents from known
	/// ones.
	/// </summary>
	private List<TankPlayer> 	randomEnemies;
	/// <summary>
	/// Up to three chosen opponents. Index i belongs to the button "Enemy" + (i + 1), which is how
	/// clicks and avatar updates find their player.
	/// </summary>
	private List<TankPlayer>	featuredEnemies;
	
	private bool firstLoad = true;
	private string lastBannerKey = "last_banner_id";
	
	/// <summary>
	/// One color per banner id. Its length also sets where FindNextBanner wraps the id back to 0.
	/// </summary>
	private Color[] colorsTable = new Color[]
  	{
  		new Color(243.0f/255.0f,	140.0f/255.0f,	19.0f/255.0f),
		new Color(105.0f/255.0f, 	85.0f/255.0f,	196.0f/255.0f),
		new Color(35.0f/255.0f,		166.0f/255.0f,	234.0f/255.0f),
		new Color(142.0f/255.0f,	204.0f/255.0f,	7.0f/255.0f),
		new Color(60.0f/255.0f, 	89.0f/255.0f,	157.0f/255.0f),
		new Color(237.0f/255.0f,	69.0f/255.0f,	30.0f/255.0f),
		new Color(244.0f/255.0f,	111.0f/255.0f,	32.0f/255.0f),
		new Color(103.0f/255.0f,	210.0f/255.0f,	10.0f/255.0f),
		new Color(86.0f/255.0f, 	59.0f/255.0f,	152.0f/255.0f),
		new Color(237.0f/255.0f,	69.0f/255.0f,	30.0f/255.0f),
		new Color(73.0f/255.0f, 	100.0f/255.0f,	107.0f/255.0f),
		new Color(73.0f/255.0f, 	200.0f/255.0f,	243.0f/255.0f)
  	};
	
	private Color nameColor = new Color(87.0f/255.0f, 61.0f/255.0f, 25.0f/255.0f);
	private Color titleColor = new Color(87.0f/255.0f, 61.0f/255.0f, 25.0f/255.0f);
	private Color playColor = new Color(102.0f/255.0f, 221.0f/255.0f, 0.0f);
	
	
	public override void Initialize ()
	{
		bannerText1 = transform.FindChild("BannerButton/Text1").gameObject.GetComponent<tk2dTextMesh>();
		bannerText2 = transform.FindChild("BannerButton/Text2").gameObject.GetComponent<tk2dTextMesh>();
		
		myTurnEnemies 	= new List<TankPlayer>();
		invitedEnemies 	= new List<TankPlayer>();
		randomEnemies 	= new List<TankPlayer>();
		featuredEnemies = new List<TankPlayer>();
		
		
		// Outside the tutorial, a saved id is advanced to the next banner. On the very first run
		// the default id 0 is stored and shown directly, without CheckBanner's test. The tutorial
		// always ends on the MoreGames banner through FindNextBanner.
		if (!TutorialMode.IsTutorial)
		{
			if (PlayerPrefs.HasKey(lastBannerKey))
			{
				lastBannerId = PlayerPrefs.GetInt(lastBannerKey);
				FindNextBanner();
			}
			else
			{
				PlayerPrefs.SetInt(lastBannerKey, lastBannerId);
				PlayerPrefs.Save();
				ShowAppropriateBanner();
			}
		}
		else
		{
			FindNextBanner();	
		}
		
		
		// My-turn enemies are counted first so that the number of random opponents requested fills
		// the remaining slots. With 0 such friends, 3 are requested; with 1, 2 are requested; with
		// 2 or more, only 1 is requested.
		CheckMyTurnEnemies();
		
        if (!OfflineMode.IsOffline)
		{
			if (myTurnEnemies.Count > 0)
			{
				if (myTurnEnemies.Count >= 2)
				{
					GetRandomOpponents(1);
				}
				else
				{
					GetRandomOpponents(2);
				}
			}
			else
			{
				GetRandomOpponents(3);
			}	
		}
		
		// The menu starts hidden. BeforeTransition switches it back on when it becomes the
		// destination.
		gameObject.SetActiveRecursively(false);
	}

	public override void OnLoad ()
	{
		// The counter rises once per showing, and the modulo checks add extra ads. For example, at
		// count 3 both after_1_round and after_3_rounds are requested, and at count 15 all three
		// are.
		ShopMenu.experienceNotCurrent = false;
		AdsCounter.FinalScreenCounter++;
		AdsManager.Instance.ShowAd("after_1_round");
		
		if (AdsCounter.FinalScreenCounter % 3 == 0)
		{
			AdsManager.Instance.ShowAd("after_3_rounds");	
		}
		
		if (AdsCounter.FinalScreenCounter % 5 == 0)
		{
			AdsManager.Instance.ShowAd("after_5_rounds");
		}
		
		// Paired with the removal in OnUnload, so avatar callbacks only reach this menu while it
		// is loaded.
		SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate += OnAvatarLoaded;
		
		// Layout and opponent selection happen only on the first load. Later loads keep the same
		// featuredEnemies, so random opponents that arrive after this point are never added.
		if (firstLoad)
		{
			FitToResolution();
			SetFeaturedPlayers();
			firstLoad = false;
		}
		
		GameGui.Instance.RefreshTankMenu();

		// The loading overlay uses the CheckLoginBonus id so that the synchronisation callback can
		// hide exactly this overlay once the tank menu has been refreshed.
		Loading.Instance.Show(TankLoading.CheckLoginBonus, 2, string.Empty);
		GameManager.SynchronizeLoginBonus(()=>
		{
			GameGui.Instance.RefreshTankMenu();
			Loading.Instance.Hide(TankLoading.CheckLoginBonus);
		});
	}

	public override void OnUnload ()
	{
		base.OnUnload();
		SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate -= OnAvatarLoaded;
	}
	
	public override void BeforeTransition (bool isDestination)
	{
		gameObject.SetActiveRecursively(isDestination);
	}
	
	public override void OnMenuEvent (MenuElement element, MenuEvent evt)
	{
		if (element.name == "LobbyButton" &&
			evt.Type == MenuEventType.Special &&
			evt.SpecialValue == (int)MenuEvent.MenuType.CLICK)
		{
			Debug.Log("FinalScreen:LobbyButton");
			// Before the close event fires, the button's pending press and transform animation are
			// cancelled and its sprite is reset to white, so it does not stay in a pressed look.
			if (OnFinalScreenClosed != null)
			{
				Debug.Log("FinalScreen:OnFinalScreenClosed not null");
				(Elements["LobbyButton"] as ProcedurallyAnimatedButton).CancelPress();
				(Elements["LobbyButton"] as ProcedurallyAnimatedButton).CancelTransform();
				transform.FindChild("LobbyButton").GetComponent<tk2dSprite>().color = Color.white;
				OnFinalScreenClosed();
			}
			
			// A tutorial round returns to MenuScene and switches tutorial mode off. This happens
			// whether or not any listener handled OnFinalScreenClosed.
			if (TutorialMode.IsTutorial)
			{
				Loading.Instance.Show(TankLoading.SceneLoading, 1, LanguageManager.Instance.Text[278]);
				SceneManager.Instance.LoadSceneAsync("MenuScene", (oldScene, newScene) => 
				{
					Loading.Instance.Hide(TankLoading.SceneLoading);
				});
				TutorialMode.DeactivateTutorial();
			}
		}
		
		
		if (element.name == "BannerButton" &&
			evt.Type == MenuEventType.Special &&
			evt.SpecialValue == (int)MenuEvent.MenuType.CLICK)
		{
			ProcessBannerButton();
		}
				
		// Every element whose name starts with "Enemy" is handled here. EmptyPlayerButton turns
		// ResponseForEvents off on buttons that have no opponent.
		if (element.name.StartsWith("Enemy") &&
			evt.Type == MenuEventType.Special &&
			evt.SpecialValue == (int)MenuEvent.MenuType.CLICK)
		{
				ProcessStartNextBattle(element.name);
		}
	}
	
	/// <summary>
	/// After a language change, the texts can change size, so layout, opponent buttons, banner
	/// texts and the tank menu are all redone.
	/// </summary>
	public override void AfterTranslation(Language language)
	{
		base.AfterTranslation(language);
		FitToResolution();
		RefreshPlayers();
		SetBannerLook();
		GameGui.Instance.RefreshTankMenu();
	}

	#region Public methods
	
	/// <summary>
	/// Only takes effect if called before the first OnLoad, because SetFeaturedPlayers reads
	/// invitedEnemies just once.
	/// </summary>
	public void AddInvitedEnemy(TankPlayer tankPlayer)
	{
		invitedEnemies.Add(tankPlayer);
	}
	
	#endregion
	
	/// <summary>
	/// When the application resumes, any press still held on the lobby button is cancelled.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			(Elements["LobbyButton"] as ProcedurallyAnimatedButton).CancelPress();
		}
	}

#region Private methods
	
	public void FitToResolution()
	{
		// The window is first scaled to the screen. It is then moved so its background's top meets
		// the bottom of GameGui's TopSlider.
		Vector3 backgroundScale = FitBackgroundWithButtons(transform.FindChild("ResizableMenuWindow").gameObject, "FinalScreen");
		Vector3 offsetFromBottom = PositionHelper.GetAdjustElement(transform.FindChild("ResizableMenuWindow/Background").gameObject, PositionHelper.Top, Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject, PositionHelper.Bottom, new Axis[]{Axis.Y});
		transform.position += offsetFromBottom;
		
		// The banner's rendered height is divided by 4 / scale, which is the same as height ×
		// scale / 4. The window is then lowered by that amount, and z is fixed at 1.05.
		float bannerHeight = transform.FindChild("BannerButton/BannerBackground").gameObject.gameObject.GetComponent<tk2dSprite>().gameObject.renderer.bounds.size.y/
			(4f / ScaleWithAppliedAspect.GetScaleWithAppliedAspect(GameCamera.Instance.camera, 1f));
		transform.position = new Vector3(transform.position.x, transform.position.y - bannerHeight, 1.05f);
		
		PositionHelper.AdjustElement(gameObject, PositionHelper.Top, Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject, PositionHelper.Bottom, new Axis[1]);
	}
	
	private Vector3 FitBackgroundWithButtons(GameObject background, string backgroundName)
	{
 		// The background is resized keeping its aspect ratio, to the aspect-scaled 0.92 factor
 		// along X. The button window is then resized by the same factor so that the title and
 		// buttons stay aligned with it.
 		Vector3 backgroundScaleVector = PositionHelper.AdjustSizePerserveAspect(background.transform.FindChild("Background").gameObject, MenuCamera, Axis.X, 
			ScaleWithAppliedAspect.GetScaleWithAppliedAspect(GameCamera.Instance.camera, 0.92f), new Axis[]{Axis.X, Axis.Y});
		VerticalButtonsWindow verticalButtonsWindow = background.GetComponent<VerticalButtonsWindow>(); 
		verticalButtonsWindow.ResizeByFactor(backgroundScaleVector, new Axis[]{Axis.X, Axis.Y});
		verticalButtonsWindow.PositionTitleAndButtons();
		
		
		Vector3 backgroundSize = PositionHelper.GetSize(background.transform.FindChild("Background").gameObject);	
		return backgroundScaleVector;
	}
	
	/// <summary>
	/// Skips null entries, the enemy just played and friends without a game. It keeps only those
	/// whose game reports CanStartGame.
	/// </summary>
	private void CheckMyTurnEnemies()
	{
		if (SFSAPIData.FriendList != null && SFSAPIData.FriendList.Values != null)
		{
			foreach (SFSAPIFriend friend in SFSAPIData.FriendList.Values)
			{
				if (friend == null)
				{
					continue;
				}
				
				TankPlayer player = TankPlayer.GetPlayerForUUID(friend.UUID);
				
				if (player == GameManager.CurrentEnemy)
				{
					continue;
				}
				
				if (player.Game == null)
				{
					continue;
				}
				
				if (player.Game.CanStartGame())
				{
					myTurnEnemies.Add(player);
				}
			}
		}
	}
	
	private void GetRandomOpponents(int count)
	{
		// The reply arrives later through onRequestResponse and is handled by
		// OnRandomOpponentsResponse, which adds entries to randomEnemies.
		SFSAPIExtensionRequests.PreviewRandom(count);
		SFSAPIExtensionResponses.onRequestResponse += OnRandomOpponentsResponse;
	}
	
	/// <summary>
	/// Fills slots in priority order: up to two invited enemies, then my-turn enemies until two
	/// slots are used, then random opponents up to three. For example, with 0 invited, 1 my-turn
	/// and 2 random, the result is [my-turn, random0, random1].
	/// </summary>
	private void SetFeaturedPlayers()
	{
		if (invitedEnemies.Count > 0)
		{
			featuredEnemies.Add(invitedEnemies[0]);
			
			if (invitedEnemies.Count > 1)
			{
				featuredEnemies.Add(invitedEnemies[1]);
			}
		}
		
		if (myTurnEnemies.Count > 0 && featuredEnemies.Count < 2)
		{
			// The first pick is removed from myTurnEnemies, so the second random pick cannot
			// repeat it.
			TankPlayer player = myTurnEnemies[UnityEngine.Random.Range(0, myTurnEnemies.Count)];
			featuredEnemies.Add(player);
			myTurnEnemies.Remove(player);
			
			if (myTurnEnemies.Count > 0 && featuredEnemies.Count < 2)
			{
				featuredEnemies.Add(myTurnEnemies[UnityEngine.Random.Range(0, myTurnEnemies.Count)]);
			}
		}
		
		if (randomEnemies.Count > 0)
		{
			for (int i = 0; i < randomEnemies.Count; i++)
			{
				if (featuredEnemies.Count < 3)
				{
					featuredEnemies.Add(randomEnemies[i]);
				}
			}
		}
		
		// Slots without an opponent are greyed out and disabled instead of being left with old
		// content.
		for (int i = 0; i < 3; i++)
		{
			if (featuredEnemies.Count >= i + 1)
			{
				FillPlayerButton(transform.FindChild("Enemy" + (i + 1)).gameObject, featuredEnemies[i]);
			}
			else
			{
				EmptyPlayerButton(transform.FindChild("Enemy" + (i + 1)).gameObject);
			}
		}
		
	}
	
	private void RefreshPlayers()
	{
		for (int i = 0; i < 3; i++)
		{
			if (featuredEnemies.Count >= i + 1)
			{
				FillPlayerButton(transform.FindChild("Enemy" + (i + 1)).gameObject, featuredEnemies[i]);
			}
			else
			{
				EmptyPlayerButton(transform.FindChild("Enemy" + (i + 1)).gameObject);
			}
		}
	}	
	
	/// <summary>
	/// Uses the player's own avatar texture if it has one, otherwise a picture of their chosen
	/// tank. It also undoes EmptyPlayerButton's grey colors and re-enables events on the button.
	/// </summary>
	private void FillPlayerButton(GameObject button, TankPlayer player)
	{
		Material avatarMaterial = button.transform.FindChild("AvatarFrame/Avatar").renderer.material;
		tk2dTextMesh nameTextMesh = button.transform.FindChild("Name").GetComponent<tk2dTextMesh>();
		tk2dTextMesh titleTextMesh = button.transform.FindChild("Title").GetComponent<tk2dTextMesh>();
		tk2dTextMesh playTextMesh = button.transform.FindChild("Play").GetComponent<tk2dTextMesh>();
		
		
		if (player.Avatar != null)
		{
			avatarMaterial.mainTexture = player.Avatar;
		}
		else
		{
			avatarMaterial.mainTexture = GetTankAvatar(player.ChoosenTank);
		}
                
        // A scale of -1 with an offset of 1 maps each texture coordinate u to 1 − u on both axes.
        // This flips the avatar horizontally and vertically.
        avatarMaterial.mainTextureScale = new Vector2(-1f, -1f);
        avatarMaterial.mainTextureOffset = new Vector2(1f, 1f);
		
		nameTextMesh.color = nameColor;
		titleTextMesh.color = titleColor;
		playTextMesh.color = playColor;
		playTextMesh.Commit();
		nameTextMesh.text = InputFieldValidation.Instance.hideNotAllowedCharacters(player.Name);
		nameTextMesh.Commit();
			
		// Random opponents get a different title text from friends or invited players.
		if (randomEnemies.Contains(player))
		{
			titleTextMesh.text = LanguageManager.Instance.Text[195];
			titleTextMesh.Commit();
		}
		else
		{
			titleTextMesh.text = LanguageManager.Instance.Text[194];
			titleTextMesh.Commit();
		}
		
		avatarMaterial.color = Color.white;
		button.GetComponent<tk2dSprite>().color = Color.white;
		button.transform.FindChild("AvatarFrame").GetComponent<tk2dSprite>().color = Color.white;
		button.GetComponent<ProcedurallyAnimatedButton>().ResponseForEvents = true;
	}
	
	/// <summary>
	/// Shows a placeholder tank avatar and grey texts and colors. It also turns ResponseForEvents
	/// off, which FillPlayerButton switches back on.
	/// </summary>
	private void EmptyPlayerButton(GameObject button)
	{
		Color avatarColor = new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f);
		Color textColor = new Color(70.0f/255.0f, 70.0f/255.0f, 70.0f/255.0f);
		
		Material avatarMaterial = button.transform.FindChild("AvatarFrame/Avatar").renderer.material;
		tk2dTextMesh nameTextMesh = button.transform.FindChild("Name").GetComponent<tk2dTextMesh>();
		tk2dTextMesh titleTextMesh = button.transform.FindChild("Title").GetComponent<tk2dTextMesh>();
		tk2dTextMesh playTextMesh = button.transform.FindChild("Play").GetComponent<tk2dTextMesh>();

		avatarMaterial.mainTexture = GetTankAvatar(TankType.Tank1);
		
		avatarMaterial.mainTextureScale = new Vector2(-1f, -1f);
        avatarMaterial.mainTextureOffset = new Vector2(1f, 1f);

		titleTextMesh.text = LanguageManager.Instance.Text[319];	
		nameTextMesh.text = LanguageManager.Instance.Text[320];
		nameTextMesh.color = textColor;
		titleTextMesh.color = textColor;
		playTextMesh.color = textColor;
		nameTextMesh.Commit();
		playTextMesh.Commit();
		titleTextMesh.Commit();
		
		avatarMaterial.color = avatarColor;
		button.GetComponent<tk2dSprite>().color = avatarColor;
		button.transform.FindChild("AvatarFrame").GetComponent<tk2dSprite>().color = avatarColor;
		button.GetComponent<ProcedurallyAnimatedButton>().ResponseForEvents = false;
	}
	
	private void LoadAvatars()
	{
		foreach(TankPlayer player in featuredEnemies)
		{
			if (player.Fbid != null && player.Fbid != string.Empty)
			{
				SFSAPISocialRequestsAndResponses.FacebookLoadAvatar(player.Fbid);
			}
		}
	}
	
	private void OnAvatarLoaded(string fbid, Texture2D avatar)
	{
		// The button refresh is handed to the Scheduler at frame 0 rather than run inside the
		// callback. Every featured player whose Fbid matches is redrawn, and index keeps the
		// button number in step with the list position.
		Scheduler.Instance.AddTaskAtFrame(0, ()=>
		{
			int index = 0;
	
			foreach(TankPlayer player in featuredEnemies)
			{
				if (player.Fbid == fbid)
				{
					FillPlayerButton(transform.FindChild("Enemy" + (index + 1)).gameObject, player);
				}
				index++;
			}
		});
	}
	
	private Texture GetTankAvatar(TankType tank)
	{
		return AvatarHelper.GetAvatarForTank(tank);
	}
	
	private void ProcessStartNextBattle(string buttonName)
	{				
		Loading.Instance.Show(TankLoading.StartGame, 1, LanguageManager.Instance.Text[277]);
		// Gets the slot from the button name by splitting on 'y'. For example, "Enemy2" splits
		// into "Enem" and "2", which gives index 1.
		int index = int.Parse(buttonName.Split('y')[1]) - 1;
		TankPlayer enemy = featuredEnemies[index];
        
		// A random opponent must be invited by nick before a game can start. When the friend count
		// has reached the balance limit, an info dialog is shown and the loading overlay is
		// hidden.
		if (randomEnemies.Contains(enemy))
		{
			if (SFSAPIData.FriendList.Count >= Balance.CurrentBalance.MaxFriendsToUseRandom)
			{
				Loading.Instance.Hide(TankLoading.StartGame);
				ShowInfoDialog(LanguageManager.Instance.Text[164]);
				return;
			}
			
			InviteByNick(enemy.Name);
		}
		else
		{
			OnPlayClicked(enemy);
		}
	}
	
	private void OnPlayClicked(TankPlayer player)
	{
		if (TutorialMode.IsTutorial)
		{
			TutorialMode.DeactivateTutorial();
		}
		
		// Sets up the game with this player before either branch reads player.Game.
		GameManager.InitializeGameWithEnemy(player);
		
		// Offline games, and games on the enemy's turn (as in Lobby.OnPlayClicked), load the world at once.
		// Otherwise the server is asked first, and the loading screen stays up until its reply.
		if (OfflineMode.IsOffline || player.Game.Turn == GameTurn.EnemyTurn)
		{
			SceneManager.Instance.LoadSceneAsync("WorldScene", (oldScene, newScene)=>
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
	
	private void InviteByNick(string nick)
	{
		SFSAPIExtensionResponses.onRequestResponse += OnInviteFriendResponse;
		SFSAPIExtensionRequests.InviteByNick(nick);
	}
	
	/// <summary>
	/// Unsubscribes only on a successful preview reply, so other responses leave the handler
	/// attached and waiting. Nothing is added unless "p" reports ServerStatus.ON and "pf" is
	/// present.
	/// </summary>
	private void OnRandomOpponentsResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		if (type == RequestType.REQUEST_PREVIEW_RANDOM && errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
		{
			SFSAPIExtensionResponses.onRequestResponse -= OnRandomOpponentsResponse;
			
			if (parameters.ContainsKey("p"))
			{
				byte serverStatus = parameters.GetByte("p");
				if (serverStatus == (byte)ServerStatus.ON)
				{
					if (parameters.ContainsKey("pf"))
					{
						ISFSArray playersData = parameters.GetSFSArray("pf"); 
						foreach(ISFSObject item in playersData)
						{
							ISFSObject playerData = null;
							if(item.ContainsKey("d"))
							{
								playerData = item.GetSFSObject("d");
							
							}else
							{
								// An item without a "d" object ends the loop, so any items after
								// it are ignored.
								break;
							}
						
							string uuid = string.Empty;
							string fbid = string.Empty;
							string nick = string.Empty;
							SFSObject playerInfo = null;
					
							if (playerData.ContainsKey("u"))
							{
								uuid = playerData.GetUtfString("u");
							}
					
							if (playerData.ContainsKey("n"))
							{
								nick = playerData.GetUtfString("n");
							}
					
							if (playerData.ContainsKey("f"))
							{
								fbid = playerData.GetUtfString("f");
							}
							
							if (playerData.ContainsKey("pi"))
							{
								playerInfo = (SFSObject)playerData.GetSFSObject("pi");
							}

							// Entries without a uuid or a nick are logged and dropped. A missing
							// fbid stays an empty string, and PlayerInfo is optional.
							if(uuid == string.Empty || nick == string.Empty)
							{
								Debug.Log("OnRandomOpponentsResponse: UUID or nick is empty!!! uuid:" + uuid + ", nick: " + nick);
							}
							else
							{
								SFSAPIFriend friend = new SFSAPIFriend(uuid, nick, fbid);

								if (playerInfo != null)
								{
									friend.PlayerInfo = playerInfo;
								}
								
								randomEnemies.Add(new TankPlayer(friend));
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Ignores other request types. On the invite reply it unsubscribes itself and treats either a
	/// non-NO_ERROR code or a non-zero "s" status as failure.
	/// </summary>
	private void OnInviteFriendResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		if (type != RequestType.REQUEST_INVITE_FRIEND)
		{
			return;
		}
		
        bool startGame = true;

        SFSAPIExtensionResponses.onRequestResponse -= OnInviteFriendResponse;
		if (errorCode != SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR)
		{
			OnBeginNextBattleError();
            startGame = false;
		}
		else
		{
			byte serverStatus = parameters.GetByte("s");
			if (serverStatus != 0)
			{
                OnBeginNextBattleError();
                startGame = false;
			}
		}
		
        if (startGame)
        {
            ISFSObject response = parameters.GetSFSObject("d");
            string uuid = response.GetUtfString("u");

            // The game starts one frame later, using the player that GetPlayerForUUID finds for
            // the uuid the server returned.
            Scheduler.Instance.AddTaskAtFrame(1, () =>
            {
                OnPlayClicked(TankPlayer.GetPlayerForUUID(uuid));
            });
        }
        else
        {
            // On failure the StartGame overlay is hidden here, because OnBeginNextBattleError only
            // shows a dialog.
            Loading.Instance.Hide(TankLoading.StartGame);
        }
	}
	
	private void OnStartGameRequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, SFSObject parameters)
	{
		Debug.Log("FinalScreen::OnStartGameRequestResponse() type = " + type);
		if (type != RequestType.REQUEST_START_GAME)
		{
			return;
		}
		
		SFSAPIExtensionResponses.onRequestResponse -= OnStartGameRequestResponse;
		
		// Only TIMEOUT is handled as an error here. With any other code, the reply's "m" byte
		// decides what happens next.
		if (errorCode == SFSAPIExtensionResponses.ExtensionResponseErrorCode.TIMEOUT)
		{
			Loading.Instance.Hide(TankLoading.StartGame);
			OnBeginNextBattleError();
			return;
		}
		
	        byte moveAllowed = parameters.GetByte("m");
	
	        // A value of 1 means the move is allowed and the world scene is loaded. Any other
	        // value marks the current enemy's game as started by the enemy and tells the player.
	        if (moveAllowed == 1)
	        {
	            SceneManager.Instance.LoadSceneAsync("WorldScene", (oldScene, newScene)=>
				{
					Loading.Instance.Hide(TankLoading.StartGame);
				});
	        }
	        else
	        {
	        	Loading.Instance.Hide(TankLoading.StartGame);
				GameManager.CurrentEnemy.Game.NotifyEnemyStartedGame();
				ShowInfoDialog(LanguageManager.Instance.Text[274]);
	        }
	}
		
	private void OnBeginNextBattleError()
	{
		ShowInfoDialog(LanguageManager.Instance.Text[318]);
	}
	
#endregion	

#region Banners

	/// <summary>
	/// Advances the id by one and wraps at colorsTable's length; for example, 11 becomes 12, which
	/// wraps to 0. In the tutorial it is forced to MoreGames, which CheckBanner always keeps.
	/// CheckBanner may call this method again, so the search repeats until a banner is kept.
	/// </summary>
	public void FindNextBanner()
	{
		lastBannerId++;
		
		if (lastBannerId >= colorsTable.Length)
		{
			lastBannerId = 0;
		}
		
		if (TutorialMode.IsTutorial)
		{
			lastBannerId = (int)BannerType.MoreGames;
		}
		
		CheckBanner();
	}
	
	private void CheckBanner()
	{
		// While this flag stays true, the current id is saved and shown. Setting it to false moves
		// on to the next id. Types without a case here, including IsFree, are always kept.
		bool hideThisBanner = true;
		
		switch ((BannerType)lastBannerId)
		{
			
			case BannerType.NoEmail:
				// Kept only when the account has no email.
				if (SFSAPIData.Email() != null && SFSAPIData.Email() != string.Empty)
				{
					hideThisBanner = false;
				}
				break;
				
			case BannerType.BFaS:
				// Kept only when that game is not installed on the device.
				if (InstalledGames.IsGameInstalled("battlefriends_at_sea"))
				{
					hideThisBanner = false;
				}
				break;
			
			case BannerType.IsFree:
				break;
				

			case BannerType.DefaultNickname:
				int playerId = 0;
				
				// Kept only when the name is "bf" followed by an integer. For example, "bf123"
				// splits on 'f' to "123" and is kept, while "bf12a" and "tank" are skipped.
				if (!CurrentPlayer.Name.StartsWith("bf") || !int.TryParse(CurrentPlayer.Name.Split('f')[1], out playerId))
				{
					hideThisBanner = false;
				}
				break;
				
			case BannerType.NoRate:
				if (!(MainMenuManager.Instance.Menus["Shop"].EventCallback as ShopMenu).IsRateAvaliable())
				{
					hideThisBanner = false;
				}
				break;
				
			case BannerType.FKD:
				// Skipped only when online and the bonus has already been awarded. OnFKD marks
				// that bonus as awarded.
				if (!OfflineMode.IsOffline && CurrentPlayer.Bonus.WasBonusAwarded(TankBonus.Type.GetFKD))
				{
					hideThisBanner = false;
				}
				break;
				
			case BannerType.NoAllTanks:
				if (!OfflineMode.IsOffline)
				{
					// Online, the banner is kept only if at least one of the first TanksNumber
					// tank types is not bought. Offline, the flag stays true, so the banner is
					// kept.
					hideThisBanner = false;
					for (int i = 0; i < (MainMenuManager.Instance.Menus["Shop"].EventCallback as ShopMenu).TanksNumber; i++)
					{
						if (!CurrentPlayer.VirtualGoods.IsTankBought((TankType)i))
						{
							hideThisBanner = true;
						}
					}
				}
				break;
		}
		
		if (hideThisBanner)
		{
			PlayerPrefs.SetInt(lastBannerKey, lastBannerId);
			PlayerPrefs.Save();
			
			ShowAppropriateBanner();
		}
		else
		{
			FindNextBanner();
		}
	}
	
	private void ShowAppropriateBanner()
	{
		tk2dSprite bannerBackground = transform.FindChild("BannerButton/BannerBackground").gameObject.GetComponent<tk2dSprite>();
		// The background and the second text line share the color from colorsTable for this id.
		bannerBackground.color = colorsTable[lastBannerId];		
		bannerText2.color = colorsTable[lastBannerId];
		SetBannerLook();
	}
	
	private void SetBannerLook()
	{
		tk2dSprite icon = transform.FindChild("BannerButton/Icon").gameObject.GetComponent<tk2dSprite>();
		switch ((BannerType)lastBannerId)
		{
			
			case BannerType.NoEmail:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_mail");
				SetBannerTexts(250, 251);
				break;
				
			case BannerType.Tapjoy:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_TapJoy");
				SetBannerTexts(252, 253);
				break;
				
			case BannerType.BFaS:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_BFatSea");
				SetBannerTexts(254, 255);
				break;
			
			case BannerType.IsFree:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_Premium");
				SetBannerTexts(256, 257);
				break;
				
			case BannerType.Facebook:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_Facebook");
				SetBannerTexts(258, 259);
				break;
			
			case BannerType.DefaultNickname:
				// In SD quality, some icons are looked up by a different sprite name.
				if (AssetQualityManager.Instance.Quality == AssetQuality.SD)
				{
					icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_Nickname");
				}
				else
				{
					icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_nickname");
				}
				// The nickname banner and the rate banner build their texts from placeholders,
				// using the current name and the gold reward for rating.
				SetBannerTexts(LanguageManager.Instance.Text[260].Replace("[NICKNAME]", CurrentPlayer.Name), LanguageManager.Instance.Text[261]);
				break;
				
			case BannerType.NoRate:
				if (AssetQualityManager.Instance.Quality == AssetQuality.SD)
				{
					icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_RateUspng");
				}
				else
				{
					icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_RateUs");
				}
				SetBannerTexts(LanguageManager.Instance.Text[262], LanguageManager.Instance.Text[263].Replace("[X]", "" + Balance.CurrentEconomicBalance.GoldForRate));
				break;
				
			case BannerType.FKD:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_FKD");
				SetBannerTexts(264, 265);
				break;
				
			case BannerType.MoreGames:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_Games");
				SetBannerTexts(266, 267);
				break;
				
			case BannerType.Gold:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_usespecial");
				SetBannerTexts(268, 269);
				break;
			
			case BannerType.NoAllTanks:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_NewTank");
				SetBannerTexts(270, 271);
				break;
				
			case BannerType.Twitter:
				icon.spriteId = icon.GetSpriteIdByName("EK_banner_ico_Twitter");
				SetBannerTexts(272, 273);
				break;
		}
	}
	
	
	/// <summary>
	/// Runs the action for the banner currently shown. The email and nickname banners both open the
	/// options slider, and the gold and tank banners both open the shop slider.
	/// </summary>
	private void ProcessBannerButton()
	{
		switch ((BannerType)lastBannerId)
		{
			case BannerType.NoEmail:
				OnOptionsMenuOpen();
				break;
				
			case BannerType.Tapjoy:
				TapjoyPlugin.ShowOffers();
				break;
				
			case BannerType.BFaS:
				OnBFaS();
				break;
			
			case BannerType.IsFree:
				OnFreeVersion();
				break;
				
			case BannerType.Facebook:
				OnFacebookTP();
				break;
			
			case BannerType.DefaultNickname:
				OnOptionsMenuOpen();
				break;
				
			case BannerType.NoRate:
				OnRateUs();
				break;
				
			case BannerType.FKD:
				OnFKD();
				break;
				
			case BannerType.MoreGames:
				OnMoreGames();
				break;
				
			case BannerType.Gold:
				OnShopMenuOpen();
				break;
				
			case BannerType.NoAllTanks:
				OnShopMenuOpen();
				break;
				
			case BannerType.Twitter:
				OnTwitter();
				break;
		}
	}
	
	private void SetBannerTexts(int text1, int text2)
	{
		SetBannerTexts(LanguageManager.Instance.Text[text1], LanguageManager.Instance.Text[text2]);
	}
	
	private void SetBannerTexts(string text1, string text2)
	{
		bannerText1.text = text1;
		bannerText1.Commit();
		bannerText2.text = text2;
		bannerText2.Commit();
	}
	
	
	private void OnBFaS()
	{
	    Application.OpenURL("http://promo.example/sea-game");
	}
	
	private void OnFKD()
	{
		string url = string.Empty;

			url = "market://details?id=com.example.fantasydefense.mainactivity";
		
		Application.OpenURL(url);
		// Recording the bonus means that, when online, CheckBanner skips this banner from then on.
		CurrentPlayer.Bonus.MarkTBonusAsAwarded(TankBonus.Type.GetFKD);
	}
	
	private void OnFreeVersion()
	{
			Application.OpenURL(LanguageManager.Instance.Text[190]);
	}
	
	private void OnFacebookTP()
	{	
		Application.OpenURL("http://m.facebook.com/examplestudio?v=feed");
	}
	
	private void OnTwitter()
	{
		string nick = SFSAPIData.Nick();
    	string twitterLink = LanguageManager.Instance.Text[399];
		// The dialog preview uses the nick with disallowed characters hidden, while the tweet that
		// is actually posted uses the raw nick.
		string tweetPreview = LanguageManager.Instance.Text[155].Replace("[NICKNAME]", InputFieldValidation.Instance.hideNotAllowedCharacters(nick)).Replace("[LINK_TW]", twitterLink);
    	string tweet = LanguageManager.Instance.Text[155].Replace("[NICKNAME]", nick).Replace("[LINK_TW]", twitterLink);
    	
    	string dialogMessage = LanguageManager.Instance.Text[154].Replace("[TWEET]", tweetPreview);

		ShowDialog(dialogMessage, (dialog, button)=>
		{
			// Button 0 confirms. The result listener is attached just before posting and removes
			// itself in OnTwitterPosted.
			if (button == 0)
			{
				SFSAPISocialRequestsAndResponses.onTwitterPostDelegate += OnTwitterPosted;
				SFSAPISocialRequestsAndResponses.TwitterPostStatusUpdate(tweet);
			}
		},
			new int[]{0, 1}
		);
	}
	
	/// <summary>
	/// Success and a duplicate status each show their own message. An invalid login shows nothing,
	/// and any other failure shows a general error message.
	/// </summary>
	private void OnTwitterPosted(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode)
	{
		SFSAPISocialRequestsAndResponses.onTwitterPostDelegate -= OnTwitterPosted;
		
		if (!success)
		{
			if (errorCode == SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_STATUS_IS_A_DUPLICATE)
			{
				ShowInfoDialog(LanguageManager.Instance.Text[157]);
				return;
			}
			else if (errorCode == SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_INVALID_LOGIN)
			{

			}
			else
			{
				ShowInfoDialog(LanguageManager.Instance.Text[158]);
				return;
			}
		}
		else
		{
			ShowInfoDialog(LanguageManager.Instance.Text[156]);
			return;
		}
	}
	
	
	private void OnMoreGames()
	{
		AdsManager.Instance.ShowMoreApps();
	}
	
	private void OnRateUs()
	{
		(MainMenuManager.Instance.Menus["Shop"].EventCallback as ShopMenu).OnRateButton();
		// After rating, the rotation moves on so that the banner does not stay on screen.
		FindNextBanner();
	}
	
	private void OnShopMenuOpen()
	{
		// Needs an active object named "WorldScene" that has a WorldScene component. The shop is
		// its BottomSlider menu.
		WorldScene worldScene = GameObject.Find("WorldScene").GetComponent<WorldScene>();
		
		worldScene.ShowMenu("BottomSlider");
	}
	
	private void OnOptionsMenuOpen()
	{
		WorldScene worldScene = GameObject.Find("WorldScene").GetComponent<WorldScene>();
		worldScene.ShowMenu("TopSlider");
	}
	
#endregion	
}
