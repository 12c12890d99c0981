/*
 * Runs the summary menu shown after a round. It displays a share message picked from a static
 * share state, offers Facebook and Twitter share buttons that each award gold once, and provides a
 * chat field prefilled with a template naming the opponent. Code elsewhere calls the static
 * ChangeShareState during the round, and Initialize resets it to NONE. While a share request is
 * pending, blockInput ignores every menu event; the social callbacks or an application resume
 * clear it. Pressing OK stores the chat message, queues the chat gold, synchronizes with the
 * server and raises OnSummaryClosed when the sync succeeds.
 */
using UnityEngine;



public class Summary : MenuEventCallback
{
	/// <summary>
	/// Raised only from the sync callback in ProcessOkButton, and only when the sync succeeded, so
	/// a failed sync leaves this menu open.
	/// </summary>
	public event ActionDelegate OnSummaryClosed;

	#region Private Variables
	
	/// <summary>
	/// Static, so the round can record achievements through ChangeShareState before this menu is
	/// loaded; the text-id selectors read it and Initialize resets it.
	/// </summary>
	private static ShareState shareState = ShareState.NONE;

	// Elements
	private tk2dTextMesh shareText;
	private InputField chatText;
	
	private tk2dTextMesh shareTwitterRewardText;
	private tk2dTextMesh shareFacebookRewardText;
	private tk2dTextMesh chatRewardText;
	
	private tk2dSprite shareTwitterRewardIcon;
	private tk2dSprite shareFacebookRewardIcon;
	private tk2dSprite chatRewardIcon;
	
	private tk2dSprite shareTwitterRewardBackground;
	private tk2dSprite shareFacebookRewardBackground;
	
	private tk2dSprite shareTwitterIcon;
	private tk2dSprite shareFacebookIcon;
	
	private tk2dSprite shareTwitterButton;
	private tk2dSprite shareFacebookButton;
	// End Elements
	
	private bool blockInput = false;
	/// <summary>
	/// Set once a Facebook share has paid out, or while ShareVisible(false) hides the share
	/// section; OnMenuEvent then ignores the Facebook button.
	/// </summary>
	private bool blockFBShare = false;
	/// <summary>
	/// Same role as blockFBShare for the Twitter button.
	/// </summary>
	private bool blockTwitterShare = false;
	
	/// <summary>
	/// Lets FitToResolution run only on the first OnLoad; later layout changes come through
	/// AfterTranslation.
	/// </summary>
	private bool firstLoad = true;
	
	private Color colorGray;
	private Color colorGrayText;
	/// <summary>
	/// Set from the chat field's special value 0 event when the field holds text; ProcessOkButton
	/// uses it to decide whether to send the message and grant chat gold.
	/// </summary>
	private bool wasChatTyped = false;
	/// <summary>
	/// Keeps GoldForChat from being added twice if OK is pressed again after a failed sync; OnLoad
	/// resets it.
	/// </summary>
	private bool chatGoldAdded = false;
	/// <summary>
	/// Fixed once in Initialize; while true, ChatGoldVisible keeps the chat reward hidden whatever
	/// it is asked.
	/// </summary>
	private bool hideGoldForChat = false;
	
	#endregion
	
	/// <summary>
	/// Requires the child paths and the TwitterButton, FacebookButton and ChatText elements used
	/// below to exist, since each lookup is dereferenced directly.
	/// </summary>
	public override void Initialize()
	{
		// 200/255 is about 0.78 and 150/255 about 0.59; RemoveTwitterShare and RemoveFBShare apply
		// them once a share is used.
		colorGray = new Color(200.0f / 255, 200.0f / 255, 200.0f / 255);
		colorGrayText = new Color(150.0f / 255, 150.0f / 255, 150.0f / 255);
		
		// The hierarchy stays inactive until BeforeTransition activates it as the transition
		// destination.
		gameObject.SetActiveRecursively(false);
		
		shareText = transform.FindChild("ShareBackground/ShareText").GetComponent<tk2dTextMesh>();
		chatText = transform.FindChild("ShareBackground/ChatWindow/ChatText").GetComponent<InputField>();
		
		shareTwitterRewardText = Elements["TwitterButton"].transform.FindChild("RewardGold").GetComponent<tk2dTextMesh>();
		shareFacebookRewardText = Elements["FacebookButton"].transform.FindChild("RewardGold").GetComponent<tk2dTextMesh>();
		chatRewardText = transform.FindChild("ShareBackground/ChatWindow/RewardGold").GetComponent<tk2dTextMesh>();
		
		shareTwitterRewardIcon = Elements["TwitterButton"].transform.FindChild("RewardIcon").gameObject.GetComponent<tk2dSprite>();
		shareFacebookRewardIcon = Elements["FacebookButton"].transform.FindChild("RewardIcon").gameObject.GetComponent<tk2dSprite>();
		chatRewardIcon = transform.FindChild("ShareBackground/ChatWindow/RewardIcon").gameObject.GetComponent<tk2dSprite>();
		
		shareTwitterRewardBackground = Elements["TwitterButton"].transform.FindChild("RewardBackground").gameObject.GetComponent<tk2dSprite>();
		shareFacebookRewardBackground = Elements["FacebookButton"].transform.FindChild("RewardBackground").gameObject.GetComponent<tk2dSprite>();
		
		shareTwitterIcon = Elements["TwitterButton"].transform.FindChild("TwitterIcon").gameObject.GetComponent<tk2dSprite>();
		shareFacebookIcon = Elements["FacebookButton"].transform.FindChild("FacebookIcon").gameObject.GetComponent<tk2dSprite>();
		
		shareTwitterButton = Elements["TwitterButton"].gameObject.GetComponent<tk2dSprite>();
		shareFacebookButton = Elements["FacebookButton"].gameObject.GetComponent<tk2dSprite>();	
		
		SetChatText();
		shareState = ShareState.NONE;
		
		// Read only here, so a balance that later starts paying chat gold does not reveal the
		// reward.
		if(Balance.CurrentEconomicBalance.GoldForChat == 0) hideGoldForChat = true;
		ChatGoldVisible(true);
	}

	public override void OnLoad()
	{
		if(firstLoad) {
			FitToResolution();
			firstLoad = false;
		}
		
		// Reward labels are rebuilt from the current balance on every load.
		SetRewards();
		chatGoldAdded = false;
		
		// The text reflects whatever shareState the round accumulated.
		SetShareText();
		// ShareVisible(true) also clears blockFBShare and blockTwitterShare, so both share buttons
		// become usable again on each load.
		ShareVisible(true);

		GameManager.SaveDataToSynchronize();

		MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].ResponseForEvents = true;
		MainMenuManager.Instance.Menus["GameGui"].Elements["BottomSlider"].ResponseForEvents = true;

		// apply a pending tank change
		if(UserPlayerPrefs.HasUserKey("ChangePlayerTank")) {
			// The stored value is a tank type index, and a negative value means no pending change.
			// Writing -1 makes it apply once; for example, a stored 2 sets ChoosenTank to
			// (TankType)2 and then becomes -1.
			int isTryAnotherTank = UserPlayerPrefs.GetUserInt("ChangePlayerTank");
			if(isTryAnotherTank >= 0) {
				CurrentPlayer.ChoosenTank = (TankType)isTryAnotherTank;
				UserPlayerPrefs.SetUserInt("ChangePlayerTank", -1);
			}
		}
	}
	
	/// <summary>
	/// Unity calls this on pause and resume. On resume it clears blockInput, so a share flow whose
	/// callback never arrives while the app was in the background does not lock the menu.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause == false) {
			Debug.Log("Summary OnPause " + pause);
			blockInput = false;
		}
	}
	
	public override void BeforeTransition(bool isDestination)
	{
		// With nothing to share, the share section is hidden; ShareVisible(false) also blocks both
		// share buttons.
		if(shareState == ShareState.NONE) ShareVisible(false);
		// Active only when this menu is the transition destination.
		gameObject.SetActiveRecursively(isDestination);
	}

	/// <summary>
	/// All handling is skipped while blockInput is set. The buttons react to special value 2, and
	/// the chat field reacts to values 0 and 1.
	/// </summary>
	public override void OnMenuEvent(MenuElement element, MenuEvent evt) 
	{		
		if(blockInput == false) {
			// User pressed OK
			if(element.name == "OkButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2) {
				ProcessOkButton();
			}
			// User pressed FB share button
			if(blockFBShare == false && element.name == "FacebookButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2) {
				// Set before the request, so further taps are ignored until a finish callback or a
				// resume clears it.
				blockInput = true;

				// Offline, the handler is called directly with success and NO_ERROR, so the share
				// is granted without posting.
				if(OfflineMode.IsOffline) {
					OnFacebookShareFinish(true, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR, string.Empty);
				} else {
					// Subscribed just before the post; OnFacebookShareFinish unsubscribes itself.
					SFSAPISocialRequestsAndResponses.onFacebookPostDelegate += OnFacebookShareFinish;
					// The posted text keeps the unfiltered nickname (false), while on-screen text
					// is filtered.
					SFSAPISocialRequestsAndResponses.FacebookPostToWall(
						LanguageManager.Instance.Text[234],
						GetShareText(GetFacebookShareTextId(), false),
						GetBitlyLink(true)
					);
				}
			}
			// User pressed Twitter share button
			if(blockTwitterShare == false && element.name == "TwitterButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2) {
				blockInput = true;

				if(OfflineMode.IsOffline) {
					OnTwitterShareFinish(true, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.NO_ERROR);
				} else {
					// Twitter first needs a login; the post happens only after
					// OnTwitterLoginFinish and the user's confirmation in a dialog.
					SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate += OnTwitterLoginFinish;
					SFSAPISocialRequestsAndResponses.TwitterLogin();
				}
			}
			// User interaction with chat window
			if(element.name == "ChatText" && evt.Type == MenuEventType.Special && evt.SpecialValue == 0) {
				ScreenColorize colorize = FindObjectOfType(typeof(ScreenColorize)) as ScreenColorize;
				colorize.SetEnabled(false);
				// An empty field on this event restores the template and its reward display.
				wasChatTyped = !string.IsNullOrEmpty((Elements["ChatText"] as InputField).Text);				
				if(!wasChatTyped) {
					SetChatText();
					ChatGoldVisible(true);
				}
			}
			// Only a field still holding exactly the template is cleared. The comparison string
			// must be built the same way as in SetChatText, or the template will stay in the
			// field.
			if(element.name == "ChatText" && evt.Type == MenuEventType.Special && evt.SpecialValue == 1) {
				ScreenColorize colorize = FindObjectOfType(typeof(ScreenColorize)) as ScreenColorize;
				colorize.SetEnabled(true);
				if(chatText.Text == LanguageManager.Instance.Text[180].Replace("[NAME]",InputFieldValidation.Instance.hideNotAllowedCharacters(GetOpponentName()))) {
					chatText.SetText(string.Empty, false, true);
					ChatGoldVisible(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Priority rules: RANK is final once set, and KILL replaces anything but SPECIAL. Otherwise
	/// SPECIAL and KILL are kept over lower states, and only the player's own tank can change the
	/// state.
	/// </summary>
	public static void ChangeShareState(ShareState state)
	{
		// Once RANK is recorded, every later call is ignored until Initialize resets the state.
		if(shareState == ShareState.RANK) return;
		else if(state == ShareState.RANK) {
			shareState = state;
			return;
		} else
			
		if(Map.Instance.CurrentTank == Map.Instance.PlayerTank) {
			// Player killed again the enemy, we still want show Special Tank rather than Kill Tank
			if(state == ShareState.KILL && shareState != ShareState.SPECIAL) {
				// KILL replaces NONE, HIT and an earlier KILL, but not SPECIAL. For example, HIT
				// then KILL gives KILL.
				shareState = state;
				return;
			}
			else if(shareState == ShareState.SPECIAL || shareState == ShareState.KILL) return;

			// Reached only when the new state is not KILL and the current one is neither SPECIAL
			// nor KILL. For example, NONE then HIT gives HIT, and HIT then SPECIAL gives SPECIAL.
			// Calls made while another tank is current change nothing.
			shareState = state;
		}
	}
	
	/// <summary>
	/// Translated texts change length, so the layout is refitted and both texts are rebuilt from
	/// the new language.
	/// </summary>
	public override void AfterTranslation(Language language)
	{
		base.AfterTranslation(language);
		
		FitToResolution();
		
		SetChatText();
		SetShareText();
	}

	/// <summary>
	/// Scales the window to the camera, widens the touch boxes to the new width, moves the window
	/// toward the top slider, then places the OK button below the chat window, right-aligned to the
	/// menu camera.
	/// </summary>
	private void FitToResolution()
	{
		Vector3 size = FitBackgroundWithButtons(transform.FindChild("ResizableMenuWindow").gameObject, "Summary");
		
		Elements["FacebookButton"].ResizeTouchBox(size.x);
		Elements["TwitterButton"].ResizeTouchBox(size.x);
		Elements["ChatText"].ResizeTouchBox(size.x);

		Vector3 toTop = PositionHelper.GetAdjustElement(transform.FindChild("ResizableMenuWindow/Background").gameObject, PositionHelper.Top,
														Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject, PositionHelper.Bottom,
														new Axis[] {Axis.Y, Axis.X});

		// Only 70% of the offset needed to touch the top slider is applied, leaving a gap.
		transform.position += toTop * 0.7f; 
		transform.position = new Vector3(transform.position.x, transform.position.y, -0.5f);
		
		PositionHelper.AdjustElement(gameObject, PositionHelper.Top, Menus["GameGui"].transform.FindChild("TopSlider/Background").gameObject, PositionHelper.Bottom, new Axis[] {Axis.X});
		
		PositionHelper.Resize(Elements["OkButton"].gameObject, size, new Axis[] {Axis.X, Axis.Y});
		PositionHelper.AdjustElement(Elements["OkButton"].gameObject, PositionHelper.Top, Elements["ChatText"].gameObject.transform.parent.gameObject, PositionHelper.Bottom, new Axis[] {Axis.Y});
		PositionHelper.AdjustElement(Elements["OkButton"].gameObject, PositionHelper.Right, MainMenuManager.Instance.MenuCamera, PositionHelper.Right, new Axis[] {Axis.X});
		// Lowers the OK button by 1.5 times its own height; a sprite 0.4 units tall moves down
		// 0.6.
		float upMargin = Elements["OkButton"].gameObject.GetComponent<tk2dSprite>().gameObject.renderer.bounds.size.y * 1.5f;
		Elements["OkButton"].transform.position = new Vector3(Elements["OkButton"].transform.position.x, Elements["OkButton"].transform.position.y - upMargin, Elements["OkButton"].transform.position.z);
		Elements["OkButton"].ResizeTouchBox(size.x);
	}
	
	/// <summary>
	/// Needs a VerticalButtonsWindow component on the given object. It returns the size computed
	/// for its Background child, which the caller uses for touch boxes and the OK button.
	/// </summary>
	private Vector3 FitBackgroundWithButtons(GameObject background, string backgroundName)
	{
		Vector3 size = PositionHelper.AdjustSizePerserveAspect(background.transform.FindChild("Background").gameObject, MenuCamera, Axis.X, ScaleWithAppliedAspect.GetScaleWithAppliedAspect(GameCamera.Instance.camera, 0.92f), new Axis[] {Axis.X, Axis.Y});
		
		VerticalButtonsWindow menuWindowHandler = background.GetComponent<VerticalButtonsWindow>();
		menuWindowHandler.ResizeByFactor(size, new Axis[] {Axis.X, Axis.Y});
		menuWindowHandler.PositionTitleAndButtons();
		
		return size;
	}

	// Both kill and ranking texts are assigned here.
	private void SetShareText()
	{
		// Passes true, so the nickname is filtered for on-screen display.
		shareText.text = GetShareText(GetShareTextId(), true);
		shareText.Commit(true);
		// The wrap width is 0.75 of the menu camera width, scaled by the aspect factor relative to
		// 0.92. With a width of 10 and a factor of 0.92, the lines wrap at 7.5.
		TextHelper.WrapLines(shareText, 0.75f * PositionHelper.GetSize(MenuCamera).x * (ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f) / 0.92f), 4, 0.25f);
	}
	
	private void SetChatText()
	{
		// Builds the same string that OnMenuEvent compares against to detect an untouched
		// template.
		chatText.SetText(LanguageManager.Instance.Text[180].Replace("[NAME]",InputFieldValidation.Instance.hideNotAllowedCharacters(GetOpponentName())), false, true);
	}

	private void SetRewards()
	{
		// With GoldForChat at 50, the label reads "+ 50".
		chatRewardText.text = "+ " + Balance.CurrentEconomicBalance.GoldForChat;
		chatRewardText.Commit();

		shareTwitterRewardText.text = "+ " + Balance.CurrentEconomicBalance.GoldForShareTwitter;
		shareTwitterRewardText.Commit();
		
		shareFacebookRewardText.text = "+ " + Balance.CurrentEconomicBalance.GoldForShareFacebook;
		shareFacebookRewardText.Commit();
	}

	/// <summary>
	/// Replaces placeholders one after another. Rank placeholders are filled only online, so
	/// offline texts keep [RNK] and [RANK] literally. Rank is computed from Experience plus
	/// ExperiencePerRound; 900 plus 100 gives GetRank(1000).
	/// </summary>
	private string GetShareText(int textId, bool hideUnknownCharacters)
	{
		string result = LanguageManager.Instance.Text[textId].Replace("[NAME]", GetOpponentName());
		result = result.Replace("[LINK_FB]", GetBitlyLink(true));
		result = result.Replace("[LINK_TW]", GetBitlyLink(false));
		// Only on-screen text filters the nickname; posted text sends it unchanged.
		result = result.Replace("[NICKNAME]", hideUnknownCharacters ? InputFieldValidation.Instance.hideNotAllowedCharacters(SFSAPIData.Nick()) : SFSAPIData.Nick());
		
		if(!OfflineMode.IsOffline) {
			result = result.Replace("[RNK]", string.Empty + GameHelper.GetRank(CurrentPlayer.Experience + Balance.CurrentEconomicBalance.ExperiencePerRound));
			result = result.Replace("[RANK]", string.Empty + GameHelper.GetRankName(GameHelper.GetRank(CurrentPlayer.Experience + Balance.CurrentEconomicBalance.ExperiencePerRound)));
		}
		
		// The Contains check means GetWeaponName, which reads the player tank, runs only for texts
		// that use the placeholder.
		if(result.Contains("[WEAPON]")) {
			result = result.Replace("[WEAPON]", GetWeaponName());
		}
			
		return result;
	}
	
	private string GetOpponentName()
	{
		if(TutorialMode.IsTutorial) {
			// In the tutorial a fixed name is used instead of reading GameManager.CurrentEnemy.
			return "XXX";
		} else {
			return GameManager.CurrentEnemy.Name;
		}
	}
	
	/// <summary>
	/// NONE and HIT both map to 310. The Facebook and Twitter selectors below follow the same
	/// pattern, with the default equal to the HIT id.
	/// </summary>
	private int GetShareTextId()
	{
		switch(shareState) {
			case ShareState.HIT:
				return 310;
			case ShareState.RANK:
				return 312;
			case ShareState.KILL:				
				return 308;
			case ShareState.SPECIAL:
				return 309;
			default:
				return 310;
		}
	}
	
	private int GetFacebookShareTextId()
	{
		switch(shareState) {
			case ShareState.HIT:
				return 182;
			case ShareState.RANK:
				return 183;
			case ShareState.KILL:				
				return 184;
			case ShareState.SPECIAL:
				return 185;
			default:
				return 182;
		}
	}
	
	private int GetTwitterShareTextId()
	{
		switch(shareState) {
			case ShareState.HIT:
				return 186;
			case ShareState.RANK:
				return 187;
			case ShareState.KILL:				
				return 188;
			case ShareState.SPECIAL:
				return 189;
			default:
				return 186;
		}
	}

	/// <summary>
	/// Links come from the language table, so each language can supply its own.
	/// </summary>
	private string GetBitlyLink(bool fb)
	{
		if(fb) {
			return LanguageManager.Instance.Text[398];
		} else {
			return LanguageManager.Instance.Text[399];
		}
	}
	
	/// <summary>
	/// Checks the player tank's bullet type against each listed MoveType in order; any other type
	/// falls back to text 141.
	/// </summary>
	private string GetWeaponName()
	{
		if(Map.Instance.PlayerTank.GetBulletType() == MoveType.SniperShot) return LanguageManager.Instance.Text[142];
		else if (Map.Instance.PlayerTank.GetBulletType() == MoveType.SuperShot) return LanguageManager.Instance.Text[325];
		else if (Map.Instance.PlayerTank.GetBulletType() == MoveType.MegaShot) return LanguageManager.Instance.Text[326];
		else if(Map.Instance.PlayerTank.GetBulletType() == MoveType.SplashShot) return LanguageManager.Instance.Text[143];
		else if(Map.Instance.PlayerTank.GetBulletType() == MoveType.GrenadeShot) return LanguageManager.Instance.Text[144];
		else if(Map.Instance.PlayerTank.GetBulletType() == MoveType.GrenadeRegularShot) return LanguageManager.Instance.Text[322];
		else if(Map.Instance.PlayerTank.GetBulletType() == MoveType.SeedShot) return LanguageManager.Instance.Text[145];
		else if(Map.Instance.PlayerTank.GetBulletType() == MoveType.DisintegratorShot) return LanguageManager.Instance.Text[323];
		else if(Map.Instance.PlayerTank.GetBulletType() == MoveType.ShotgunShot) return LanguageManager.Instance.Text[324];
		else if(Map.Instance.PlayerTank.GetBulletType() == MoveType.NukeShot) return LanguageManager.Instance.Text[418];
		else return LanguageManager.Instance.Text[141];
	}
	
	/// <summary>
	/// Only FACEBOOK_INVALID_LOGIN shows a dialog; other failures are silent. Every outcome
	/// unsubscribes and unblocks input.
	/// </summary>
	private void OnFacebookShareFinish(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode, string message)
	{
		Debug.Log("FB Status: " + success + ", errorCode: " + errorCode + ", message: " + message);
		
		if(success) {
			RemoveFBShare();
		} else {
			if(errorCode == SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.FACEBOOK_INVALID_LOGIN) {
				ShowInfoDialog(LanguageManager.Instance.Text[120]);
			}
		}
		
		SFSAPISocialRequestsAndResponses.onFacebookPostDelegate -= OnFacebookShareFinish;
		blockInput = false;
	}

	private void OnTwitterLoginFinish(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode)
	{
		// Unsubscribes first so the handler runs once per login attempt.
		SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate -= OnTwitterLoginFinish;
		if(success) {
			// The preview uses the filtered text (true), while the post sends the unfiltered one.
			// Button 0 posts and leaves input blocked until OnTwitterShareFinish; button 1 just
			// unblocks.
			MainMenuManager.Instance.ShowDialog(LanguageManager.Instance.Text[154].Replace("[TWEET]",GetShareText(GetTwitterShareTextId(), true)), (dialog, button) => {
				if(button == 0) {
					SFSAPISocialRequestsAndResponses.onTwitterPostDelegate += OnTwitterShareFinish;

	                SFSAPISocialRequestsAndResponses.TwitterPostStatusUpdate(GetShareText(GetTwitterShareTextId(), false));
				}
				
				if(button == 1) {
					blockInput = false;
				}
			}, 0, 1);
		} else {
			blockInput = false;
		}
	}

	private void OnTwitterShareFinish(bool success, SFSAPISocialRequestsAndResponses.SocialResponseErrorCode errorCode)
	{
		Debug.Log("Twitter Status: " + success + ", errorCode: " + errorCode);
		
		if(success) {
			// The gold is granted only when the success dialog is closed, because
			// RemoveTwitterShare runs in its callback.
			MainMenuManager.Instance.ShowDialog(
				LanguageManager.Instance.Text[156],
				(dialog, button) => { RemoveTwitterShare(); }, 2);
		} else {
			// A duplicate status gets its own message; every other failure shares one.
			if(errorCode == SFSAPISocialRequestsAndResponses.SocialResponseErrorCode.TWITTER_STATUS_IS_A_DUPLICATE) {
				MainMenuManager.Instance.ShowDialog(
					LanguageManager.Instance.Text[157],
					(dialog, button) => {}, 2);
			} else {
				MainMenuManager.Instance.ShowDialog(
					LanguageManager.Instance.Text[158],
					(dialog, button) => {}, 2);
			}
		}
		
		SFSAPISocialRequestsAndResponses.onTwitterPostDelegate -= OnTwitterShareFinish;
		// Input is unblocked at once, before any dialog shown above is closed.
		blockInput = false;
	}
	
	private void ChatGoldVisible(bool visible)
	{		
		// hideGoldForChat overrides the requested visibility.
		if(hideGoldForChat) {
			transform.FindChild("ShareBackground/ChatWindow/RewardGold").renderer.enabled = false;
			transform.FindChild("ShareBackground/ChatWindow/RewardIcon").renderer.enabled = false;
		} else {
			transform.FindChild("ShareBackground/ChatWindow/RewardGold").renderer.enabled = visible;
			transform.FindChild("ShareBackground/ChatWindow/RewardIcon").renderer.enabled = visible;
		}
	}

	private void RemoveFBShare()
	{
		// Set first, so OnMenuEvent ignores further Facebook presses; ShareVisible(true) on the
		// next load clears it.
		blockFBShare = true;

		((Elements["FacebookButton"] as ProcedurallyAnimatedButton)).CancelPress();
		((Elements["FacebookButton"] as ProcedurallyAnimatedButton)).CancelTransform();

		shareFacebookButton.color = Color.white;
		Elements["FacebookButton"].ResponseForEvents = false;
		// The cash animation starts at the reward icon. After 0.7 seconds the task below grays the
		// button, replaces the reward with text 181 and hides the icon.
		GameHelper.StartAddCashAnimation(Balance.CurrentEconomicBalance.GoldForShareFacebook, shareFacebookRewardIcon.transform.position, null, true);
		Scheduler.Instance.AddTask(0.7f, () => {
			shareFacebookButton.color = colorGray;
			shareFacebookRewardBackground.color = colorGray;
			shareFacebookIcon.color = colorGray;
			shareFacebookRewardText.color = colorGrayText;
			shareFacebookRewardText.text = LanguageManager.Instance.Text[181];
			shareFacebookRewardText.Commit();
			shareFacebookRewardIcon.transform.renderer.enabled = false;
		});
	}
	
	private void RemoveTwitterShare()
	{
		// Mirrors RemoveFBShare for Twitter, using GoldForShareTwitter.
		blockTwitterShare = true;
		
		((Elements["TwitterButton"] as ProcedurallyAnimatedButton)).CancelPress();
		((Elements["TwitterButton"] as ProcedurallyAnimatedButton)).CancelTransform();
		
		shareTwitterButton.color = Color.white;
		Elements["TwitterButton"].ResponseForEvents = false;
		GameHelper.StartAddCashAnimation(Balance.CurrentEconomicBalance.GoldForShareTwitter, shareTwitterRewardIcon.transform.position, null, true);
		Scheduler.Instance.AddTask(0.7f, () => {
			shareTwitterButton.color = colorGray;
			shareTwitterRewardBackground.color = colorGray;
			shareTwitterIcon.color = colorGray;
			shareTwitterRewardText.color = colorGrayText;
			shareTwitterRewardText.text = LanguageManager.Instance.Text[181];
			shareTwitterRewardText.Commit();
			shareTwitterRewardIcon.transform.renderer.enabled = false;
		});
	}
	
	private void ShareVisible(bool visible)
	{
		// Only renderers are toggled, so the objects stay active. The blocks and event flags set
		// at the end decide whether the buttons can still be pressed.
		transform.FindChild("Buttons").renderer.enabled = visible;
		transform.FindChild("ResizableMenuWindow/Background").renderer.enabled = visible;
		transform.FindChild("ResizableMenuWindow/Title").renderer.enabled = visible;
		
		transform.FindChild("ShareBackground/ShareText").renderer.enabled = visible;
		transform.FindChild("ShareBackground").renderer.enabled = visible;
		
		shareTwitterButton.renderer.enabled = visible;
		shareTwitterRewardBackground.renderer.enabled = visible;
		shareTwitterIcon.renderer.enabled = visible;
		shareTwitterRewardIcon.renderer.enabled = visible;
		shareTwitterRewardText.renderer.enabled = visible;
		
		shareFacebookButton.renderer.enabled = visible;
		shareFacebookIcon.renderer.enabled = visible;
		shareFacebookRewardBackground.renderer.enabled = visible;
		shareFacebookRewardIcon.renderer.enabled = visible;
		shareFacebookRewardText.renderer.enabled = visible;
		
		blockFBShare = !visible;
		blockTwitterShare = !visible;
		Elements["TwitterButton"].ResponseForEvents = visible;
		Elements["FacebookButton"].ResponseForEvents = visible;
	}
	
	private void ProcessOkButton()
	{
		// The loading indicator is shown in every case and hidden only in the sync callback.
		Loading.Instance.Show(TankLoading.SynchronizeGameState, 2, string.Empty);
		if(!OfflineMode.IsOffline) {
			// Chat gold goes into CashToSynchronize instead of being credited directly.
			// chatGoldAdded keeps a repeated press from queueing it again.
			if(wasChatTyped) {
				GameManager.CurrentEnemy.Game.LastChatMessage = (Elements["ChatText"] as InputField).Text;
				if(!chatGoldAdded) {
					GameManager.DataToSynchronize.CashToSynchronize += Balance.CurrentEconomicBalance.GoldForChat;
					chatGoldAdded = true;
				}
			} else {
				GameManager.CurrentEnemy.Game.LastChatMessage = string.Empty;
			}
			GameManager.SaveDataToSynchronize();
		}
		// Synchronization runs online and offline alike; OnSummaryClosed fires only on success.
		GameManager.SynchronizeWithServer((bool successed, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorDescription) => {
			Loading.Instance.Hide(TankLoading.SynchronizeGameState);
			
			if(successed && OnSummaryClosed != null) {
				OnSummaryClosed();
			}
		});
	}
}
