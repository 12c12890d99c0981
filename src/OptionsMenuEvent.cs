/*
 * Runs the in-game options screen: toggles for notifications, random matching, ambient music,
 * sound effects and an HD switch, a language cycler, and account fields for nickname, email and
 * password, all laid out in three scrollable sections called Preferences, Account and Info.
 * OnMenuEvent takes each UI event, flips a GameSettings value and repaints its button, and sends
 * notification, random-matching, language, nick, email and password changes through
 * OptionsSynchronizer. The results arrive later in OnOptionSynchronized, which confirms a change
 * or rolls it back. OnLoad subscribes that handler and OnUnload unsubscribes it. The on/off label
 * drawn on each toggle button is read back by IsButtonStateOn, so the UI text is what gets sent to
 * the server.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class OptionsMenuEvent : TankMenu
{
	/// <summary>
	/// Filler text shown in the masked repeat field when no real password is known yet, so the
	/// field shows dots instead of being blank.
	/// </summary>
	private const string DEFAULT_PASSWORD = "default";
	
	/// <summary>
	/// Set by ShowPlainTextPassword from outside this class; it makes SetPasswordInputText show
	/// playerPassword unmasked. It is reset on unload, logout, a successful password change and
	/// OnWindowClose.
	/// </summary>
	private bool showPlainTextPassword = false;
	/// <summary>
	/// Becomes true once the server has accepted a password change. After that,
	/// SetPasswordInputText stops using DEFAULT_PASSWORD even if playerPassword is empty.
	/// </summary>
	private bool playerPasswordWasChanged = false;
	private string playerPassword = null;
	private GameObject background;
	/// <summary>
	/// True while one of the "unsaved changes" dialogs is open. OnMenuEvent checks it and does not
	/// pass events to ProcessTankMenuEvent while it is set, so a slider close is held back until
	/// the user answers.
	/// </summary>
	private bool isValuesChangedQuestionVisible;
	
	/// <summary>
	/// Order in which the Language button cycles. GetNextLanguage and GetPrevLanguage step through
	/// this array and wrap around, so the failure rollback in OnOptionSynchronized only works while
	/// both use this same order.
	/// </summary>
	private Language[] LANGUAGE_ORDER = new Language[] {
		Language.English,
		Language.Francis, 
		Language.Italian, 
		Language.German,
		Language.Spanish,
		Language.Russian,
		Language.Polish,
		Language.Turkish,
		Language.Brazilian
	};

    public OptionsMenuEvent()
    {
    }
	
	public void Awake()
	{
		base.Awake();
		// Caches the "Background" child. This throws if the prefab has no such child, because
		// FindChild then returns null.
		background = transform.FindChild("Background").gameObject;
	}
	
	private void Start()
	{
		base.Start();
	}
	
	public void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public override void Initialize()
	{
		base.Initialize();
		// Clears the flag so a new session shows DEFAULT_PASSWORD again until a change succeeds.
		playerPasswordWasChanged = false;
		// SetButtons must run before SetButtonSprites, because the sprite alternation reads
		// window.Buttons, which SetButtons fills.
		SetButtons();
		SetButtonSprites();
		FitToResolution();
		SetSlidersEnabled(true, false);
	}

	public override void OnLoad()
	{
		base.OnLoad();
		
		Translate();
		SetTexts();

		// Button states are only restored once a user identifier exists, because most of the
		// settings are stored under per-user keys.
		if (!string.IsNullOrEmpty(SFSAPIData.UUID))
		{
			SetButtonStates();
		}
		
		MoveScrollableWindowToBegin();
		
		// Paired with the unsubscribe in OnUnload. Without it, every reload would add another
		// handler and each sync result would be handled more than once.
		OptionsSynchronizer.OnSynchronizedOption += OnOptionSynchronized;
	}

	/// <summary>
	/// Fills in defaults for settings never saved for this user, then repaints every toggle from
	/// GameSettings. The language is checked with the global PlayerPrefs, not a per-user key.
	/// UpdateLanguageButton also sets LanguageManager.CurrentLanguage, so this method applies the
	/// stored language as a side effect.
	/// </summary>
	private void SetButtonStates()
	{
		if (!UserPlayerPrefs.HasUserKey("SettingsAmbient"))
		{
			GameSettings.AmbientSoundEnabled = true;
		}
		if (!UserPlayerPrefs.HasUserKey("SettingsFX"))
		{
			GameSettings.SoundFXEnabled = true;
		}
		if (!PlayerPrefs.HasKey("SettingsLanguage"))
		{
			GameSettings.CurrentLanguage = (int)Language.English;
		}
		if (!UserPlayerPrefs.HasUserKey("SettingsPush"))
		{
			GameSettings.PushEnabled = true;
		}
		if (!UserPlayerPrefs.HasUserKey("SettingsRandom"))
		{
			GameSettings.CanBeRandom = true;
		}
		
		UpdateLanguageButton((Language)GameSettings.CurrentLanguage);
		ChangeButtonState(Elements["Notifications"].gameObject, GameSettings.PushEnabled);
		ChangeButtonState(Elements["AmbientSound"].gameObject, GameSettings.AmbientSoundEnabled);
		ChangeButtonState(Elements["SoundEffects"].gameObject, GameSettings.SoundFXEnabled);
		ChangeButtonState(Elements["CanBeRandom"].gameObject, GameSettings.CanBeRandom);
		// Any exception from the HD element is swallowed so the method still returns normally.
		// SetButtons deactivates that element.
		try
		{
			ChangeButtonState(Elements["HD"].gameObject, GameSettings.ShowHD);
		}
		catch (Exception) 
		{
			
		}
	}
	
	public override void OnUnload()
	{
		base.OnUnload();
		// Clears all password display state so a later visit starts masked with the filler text.
		showPlainTextPassword = false;
		playerPassword = null;
		playerPasswordWasChanged = false;
		NotifyRenderNonActual();
		
		OptionsSynchronizer.OnSynchronizedOption -= OnOptionSynchronized;

		// Clears the text of every account input and closes the inputs, so half-typed nick, email
		// or password values are dropped when the menu unloads.
		FinishAllInputs();
	}
	
	/// <summary>
	/// Called before this menu slides in. It refreshes texts and states, and hides the bottom
	/// slider arrow and two HUD objects during the transition. FitToResolution runs only when
	/// upDirection is false. The window is snapped to its Minimum, the top of the scroll range.
	/// </summary>
	public override void BeforeRenderMenuAsDestination(bool upDirection) 
	{
		base.BeforeRenderMenuAsDestination(upDirection);
		Translate();
		SetTexts();
		SetButtonStates();
		if (!upDirection)
		{
			FitToResolution();
		}
		Window.MoveToPositionImmediately(Window.Minimum);
		RealBottomSlider.Arrow.renderer.enabled = false;
		if (GameGui.Instance != null)
		{
			GameGui.Instance.Refuel.gameObject.SetActiveRecursively(false);
			GameGui.Instance.Weapons2.gameObject.SetActiveRecursively(false);
		}
	}
	
	public override void AfterRenderMenuAsDestination(bool upDirection) 
	{
		// Shows the arrow again that BeforeRenderMenuAsDestination hid for the transition.
		RealBottomSlider.Arrow.renderer.enabled = true;
	}

	public override void BeforeRenderMenuAsSource(bool upDirection) 
	{
		if (GameGui.Instance != null)
		{
			GameGui.Instance.Refuel.gameObject.SetActiveRecursively(false);
			GameGui.Instance.Weapons2.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Shows the HUD objects again that the source and destination hooks hid while the menu was
	/// moving.
	/// </summary>
	public override void AfterRenderMenuAsSource(bool upDirection) 
	{
		if (GameGui.Instance != null)
		{
			GameGui.Instance.Refuel.gameObject.SetActiveRecursively(true);
			GameGui.Instance.Weapons2.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Sets the scroll range. The lower bound is the camera's top edge, minus 8% of the TopSlider
	/// background's size, minus half of an offset. The upper bound is the TopSlider background's
	/// top plus half of the same offset. The offset is 2% of the menu camera's width, applied on Y.
	/// </summary>
	protected void RecalculateScrollBounds(ScrollableWindow window)
	{
		Vector3 offset = new Vector3(0, 0.02f * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x, 0);
		window.SetMinimumAndMaximumWithPosition(PositionHelper.GetPosition(MenuCamera, PositionHelper.Top) - 0.08f * PositionHelper.GetSize(Elements["TopSlider"].transform.FindChild("Background").gameObject) - 0.5f * offset, PositionHelper.GetPosition(Elements["TopSlider"].transform.FindChild("Background").gameObject, PositionHelper.Top) + 0.5f * offset);
		//Also, after having finished scrolling, sides may be out of the screen.
		//The next line is to fix it.
		window.MaxPositionOutOfRange = 0.5f * PositionHelper.GetSize(MenuCamera).y / window.Length; //Half screen, actually
	}
	
	/// <summary>
	/// Hands the five preference buttons and the four account buttons to their
	/// VerticalButtonsWindow containers, which lay them out. HD is not in the preference list, and
	/// because enabled is false here, it is always deactivated and stops responding to events.
	/// RestoreNonConsumables is deactivated as well.
	/// </summary>
	private void SetButtons()
	{
		VerticalButtonsWindow window = transform.FindChild("Window/Root/Preferences/BackgroundWindow").GetComponent<VerticalButtonsWindow>();
		List<GameObject> prefButtons = new List<GameObject>();
		
		prefButtons.Add(Elements["Language"].gameObject);
		prefButtons.Add(Elements["Notifications"].gameObject);
		prefButtons.Add(Elements["AmbientSound"].gameObject);
		prefButtons.Add(Elements["SoundEffects"].gameObject);
		prefButtons.Add(Elements["CanBeRandom"].gameObject);
		
		bool enabled = false;
		window.SetButtons(prefButtons.ToArray());
		if (!enabled)
		{
			Elements["HD"].ResponseForEvents = false;
			Elements["HD"].gameObject.SetActiveRecursively(false);
		}
		
		VerticalButtonsWindow accountWindow = transform.FindChild("Window/Root/Account/BackgroundWindow").GetComponent<VerticalButtonsWindow>();
		List<GameObject> accountButtons = new List<GameObject>();
		accountButtons.Add(Elements["Nickname"].gameObject);
		accountButtons.Add(Elements["Email"].gameObject);
		accountButtons.Add(Elements["Password"].gameObject);
		accountButtons.Add(Elements["ChangePlayer"].gameObject);
		
		accountWindow.SetButtons(accountButtons.ToArray());
		
		Elements["RestoreNonConsumables"].gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Alternates background sprites across all three sections as one continuous striped list. Each
	/// section starts with the opposite shade of the previous section's last button. Example: if
	/// the last Preferences sprite name ends in "1", firstSpriteIsLighter is false, so Account
	/// starts with '2'.
	/// </summary>
	private void SetButtonSprites()
	{
		bool firstSpriteIsLighter;
		VerticalButtonsWindow window = transform.FindChild("Window/Root/Preferences/BackgroundWindow").GetComponent<VerticalButtonsWindow>();
		ChangeButtonSprites(window, false);
		VerticalButtonsWindow accountWindow = transform.FindChild("Window/Root/Account/BackgroundWindow").GetComponent<VerticalButtonsWindow>();
		if (window.Buttons != null && window.Buttons.Length > 0)
		{
			firstSpriteIsLighter = window.Buttons[window.Buttons.Length - 1].GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.EndsWith("2");
			ChangeButtonSprites(accountWindow, !firstSpriteIsLighter);
		}
		VerticalButtonsWindow infoWindow = transform.FindChild("Window/Root/Info/BackgroundWindow").GetComponent<VerticalButtonsWindow>();
		if (accountWindow.Buttons != null && accountWindow.Buttons.Length > 0)
		{
			firstSpriteIsLighter = accountWindow.Buttons[accountWindow.Buttons.Length - 1].GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.EndsWith("2");
			ChangeButtonSprites(infoWindow, !firstSpriteIsLighter);
		}
	}
	
	/// <summary>
	/// Rewrites the last character of each button's current sprite name to '2' or '1', switching on
	/// every button. For example, a name ending in "1", with firstSpriteIsLighter true, becomes
	/// "…2", and the next button becomes "…1". Sprite names must therefore end in that digit, and
	/// Buttons must not be null.
	/// </summary>
	private void ChangeButtonSprites(VerticalButtonsWindow buttonsWindow, bool firstSpriteIsLighter)
	{
		bool lighterSprite = firstSpriteIsLighter;
		for (int i = 0; i < buttonsWindow.Buttons.Length; i++)
		{
			tk2dSprite sprite = buttonsWindow.Buttons[i].GetComponent<tk2dSprite>();
			StringBuilder name = new StringBuilder(sprite.GetCurrentSpriteDef().name);
			name[name.Length - 1] = lighterSprite ? '2' : '1';
			lighterSprite = !lighterSprite;
			sprite.spriteId = sprite.GetSpriteIdByName(name.ToString());
		}
	}
	
	private void SetEmailInputText()
	{
		// When the player has no email, a localized prompt string is shown instead. The Closed
		// branch in OnMenuEvent checks for that same prompt, so it can tell an untouched field
		// apart.
		if (!string.IsNullOrEmpty(SFSAPIData.Email()))
		{
			((InputField)Elements["EmailInput"]).SetText(SFSAPIData.Email(), false, true);
		}
		else
		{
			((InputField)Elements["EmailInput"]).SetText(LanguageManager.Instance.Text[87]);
		}
	}
	
	private void SetNicknameInputText()
	{
		if (!string.IsNullOrEmpty(SFSAPIData.Nick()))
		{
			((InputField)Elements["NickInput"]).SetText(SFSAPIData.Nick(), false, true);
		}
		else
		{
			((InputField)Elements["NickInput"]).SetText(LanguageManager.Instance.Text[85], false, true);
		}
	}
	
	/// <summary>
	/// Sets up the resting display. PasswordInput stays unmasked and shows a fixed localized label.
	/// RepeatPasswordInput holds the password itself, masked unless showPlainTextPassword is set.
	/// It shows playerPassword, or DEFAULT_PASSWORD when nothing is known and no change has
	/// succeeded yet.
	/// </summary>
	private void SetPasswordInputText()
	{
		((InputField)Elements["PasswordInput"]).Password = false;
		((InputField)Elements["RepeatPasswordInput"]).Password = !showPlainTextPassword;
		if (showPlainTextPassword && !string.IsNullOrEmpty(playerPassword))
		{
			((InputField)Elements["PasswordInput"]).SetText(LanguageManager.Instance.Text[177]);
			((InputField)Elements["RepeatPasswordInput"]).SetText(playerPassword);
		}
		else
		{
			((InputField)Elements["PasswordInput"]).SetText(LanguageManager.Instance.Text[177]);
			// Example: when playerPassword is null and playerPasswordWasChanged is false, this
			// gives "default". When the flag is true, it passes playerPassword through even if it
			// is empty.
			string passwordToSet = string.IsNullOrEmpty(playerPassword) && !playerPasswordWasChanged ? DEFAULT_PASSWORD : playerPassword;
			((InputField)Elements["RepeatPasswordInput"]).SetText(passwordToSet, true);
		}
	}
	
	private void SetTexts()
	{
		SetNicknameInputText();
		SetEmailInputText();
		SetPasswordInputText();
	}
	
	/// <summary>
	/// Lays the menu out for the current screen. One uniform scale is computed by fitting the
	/// Preferences background to an aspect-corrected 0.92 of the camera width. That scale is
	/// applied to all three sections, the sliders and the window touch box. Then the scroll bounds
	/// are recomputed and the window is snapped to the top.
	/// </summary>
	private void FitToResolution()
	{
		// The camera position is saved here and restored at the end, so the layout steps leave the
		// camera where it was.
		Vector3 cameraPosition = MenuCamera.transform.position;
		PositionHelper.AdjustElement(MenuCamera.gameObject, PositionHelper.Center, gameObject, PositionHelper.Center, Axis.X, Axis.Y);
		float scaleForFactorPerserveAspect = PositionHelper.GetAdjustSize(transform.FindChild("Window/Root/Preferences/BackgroundWindow/Background").gameObject, MenuCamera, new Vector3(ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f), 0, 0), Axis.X).x;
		
		Vector3 factor = new Vector3(scaleForFactorPerserveAspect, scaleForFactorPerserveAspect, scaleForFactorPerserveAspect);
		FitBookmarkToResolution(transform.FindChild("Window/Root/Preferences").gameObject, factor);
		FitBookmarkToResolution(transform.FindChild("Window/Root/Account").gameObject, factor);
		FitBookmarkToResolution(transform.FindChild("Window/Root/Info").gameObject, factor);
		FitSlidersToResolution();
		EmplaceSliders(false);
		
		Elements["Window"].ResizeTouchBox(scaleForFactorPerserveAspect);
		//Without it Window won't expand and titles will stay unborn
		(Elements["Window"] as ScrollableWindow).EmplaceElements();
		
		ScrollableWindow sWindow = transform.FindChild("Window").GetComponent<ScrollableWindow>();
		RecalculateScrollBounds(sWindow);
		sWindow.MoveToPositionImmediately(sWindow.Minimum);
		
		MenuCamera.transform.position = cameraPosition;
	}
	
	/// <summary>
	/// Scales one section's background while keeping its aspect, resizes and repositions its title
	/// and buttons, and scales the touch boxes of its inputs and their OK buttons by factor.x. It
	/// then sets the section's own touch box to start at the background's local Y and be as tall as
	/// the background plus a small gap.
	/// </summary>
	private void FitBookmarkToResolution(GameObject bookmark, Vector3 factor)
	{
		GameObject background = bookmark.transform.FindChild("BackgroundWindow/Background").gameObject;
		Vector3 scaleForFactorPerserveAspect = PositionHelper.AdjustSizePerserveAspect(background, MenuCamera, Axis.X, ScaleWithAppliedAspect.GetScaleWithAppliedAspect(MainMenuManager.Instance.MenuCamera, 0.92f), Axis.X, Axis.Y);
		VerticalButtonsWindow window = bookmark.transform.FindChild("BackgroundWindow").GetComponent<VerticalButtonsWindow>();
		window.ResizeByFactor(scaleForFactorPerserveAspect, Axis.X, Axis.Y);
		window.PositionTitleAndButtons();
		float yOffset = 0.02f * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x;
		
		foreach (InputField f in GameObjectHelper.GetAllComponentsInChildren<InputField>(bookmark, true))
		{
			f.ResizeTouchBox(factor.x);
		}
		foreach (ManagedInputField f in GameObjectHelper.GetAllComponentsInChildren<ManagedInputField>(bookmark, true))
		{
			f.OkButton.ResizeTouchBox(factor.x);
		}
		
		Vector3 backgroundSize = PositionHelper.GetSize(background);
		MenuElement element = bookmark.GetComponent<MenuElement>();
		
		element.TouchBoxX = 0;
		element.TouchBoxY = background.transform.localPosition.y;
		element.TouchBoxHeight = backgroundSize.y + yOffset;
	}
	
	private void FinishAllInputs()
	{
		// Runs only over the Account section. Each ManagedInputField has every one of its
		// sub-fields cleared before FinishInput, so no unconfirmed text remains and
		// IsAccountDataChangedLocally then reports false.
		foreach(ManagedInputField inputField in GameObjectHelper.GetAllComponentsInChildren<ManagedInputField>(transform.FindChild("Window/Root/Account").gameObject, true))
		{
			foreach (ManagedInputField.InputFieldInfo inputFieldInfo in inputField.Inputs)
			{
				inputFieldInfo.Field.SetText(string.Empty);
			}
			inputField.FinishInput();
		}	
	}
	
	/// <summary>
	/// Main event router. It first decides whether a slider close must be held back for a dialog.
	/// It then forwards the event to the base handler unless a dialog is open, and handles toggle
	/// button releases. Last, it runs the nick, email and password input state machines. The input
	/// blocks run for every event, because ProcessThisInput itself decides whether the event
	/// concerns it.
	/// </summary>
	public override void OnMenuEvent(MenuElement element, MenuEvent evt)
	{
		// A request to close either slider while account edits are unconfirmed opens a
		// confirmation dialog. Because the flag is set first, the close event below is not
		// forwarded. Only DIALOG_BUTTON_1 actually closes the slider and discards the inputs.
		if ((element.name == "TopSlider" || element.name == "BottomSlider") && evt.Type == MenuEventType.Special && evt.SpecialValue == (int)SpecialValue.CloseSlider && IsAccountDataChangedLocally())
		{
			isValuesChangedQuestionVisible = true;
			ShowDialog(LanguageManager.Instance.Text[235], delegate(DialogWindow dialog, int button) 
				{ 
					isValuesChangedQuestionVisible = false; 
					if (button == DialogWindow.DIALOG_BUTTON_1) 
					{ 
						CloseSlider("TopSlider");
						FinishAllInputs();
					} 
				}, 
				DialogWindow.DIALOG_BUTTON_1, 
				DialogWindow.DIALOG_BUTTON_2);
		}
		else
		if (TutorialMode.IsTutorial && (element.name == "TopSlider" || element.name == "BottomSlider") && evt.Type == MenuEventType.Special && evt.SpecialValue == (int)SpecialValue.CloseSlider )
		{
			if (string.IsNullOrEmpty(SFSAPIData.Email()))
			{
				isValuesChangedQuestionVisible = true;
				ShowDialog(LanguageManager.Instance.Text[175], delegate(DialogWindow dialog, int button) 
					{ 
						isValuesChangedQuestionVisible = false; 
						if (button == DialogWindow.DIALOG_BUTTON_2) 
						{ 
							CloseSlider("TopSlider");
							FinishAllInputs();
						} 
					}, 
					DialogWindow.DIALOG_BUTTON_1, 
					DialogWindow.DIALOG_BUTTON_2);
			}
		}
		
		if (!isValuesChangedQuestionVisible)
		{
			ProcessTankMenuEvent(element, evt);
		}
		
		if (evt.Type == MenuEventType.Special && evt.SpecialValue == (int)SpecialValue.ButtonUp)
		{
			if (element.name == "Notifications")
			{
				// The setting, the displayed state and the sync call are each flipped or read in
				// turn. The sync sends what the buttons now show, so a failed sync can undo it by
				// inverting that value in OnOptionSynchronized.
				GameSettings.PushEnabled = !GameSettings.PushEnabled;
				ChangeButtonState(Elements["Notifications"].gameObject, !IsButtonStateOn(Elements["Notifications"].gameObject));
				OptionsSynchronizer.Instance.SynchronizeOption(OptionsSynchronizer.SynchValueType.SYNCH_NOTIFICATIONS, null, IsButtonStateOn(Elements["Notifications"].gameObject),
					IsButtonStateOn(Elements["CanBeRandom"].gameObject),
                    true);
				// Notification scheduling is redone at once after this toggle and after a language
				// change.
				CurrentPlayer.WeaponsTimer.SetNotifications();
			}
			if (element.name == "CanBeRandom")
			{
				GameSettings.CanBeRandom = !GameSettings.CanBeRandom;
				ChangeButtonState(Elements["CanBeRandom"].gameObject, !IsButtonStateOn(Elements["CanBeRandom"].gameObject));
				OptionsSynchronizer.Instance.SynchronizeOption(OptionsSynchronizer.SynchValueType.SYNCH_ALLOW_RANDOM, null,
					IsButtonStateOn(Elements["Notifications"].gameObject),
					IsButtonStateOn(Elements["CanBeRandom"].gameObject),
                    true);
			}
			if (element.name == "AmbientSound")
			{
				GameSettings.AmbientSoundEnabled = !GameSettings.AmbientSoundEnabled;
				// The sound manager follows the setting right away. The button is repainted from
				// GameSettings, not from its own label.
				SoundManager.Instance.MusicEnabled = GameSettings.AmbientSoundEnabled;
				ChangeButtonState(Elements["AmbientSound"].gameObject, GameSettings.AmbientSoundEnabled);
			}
			if (element.name == "SoundEffects")
			{
				GameSettings.SoundFXEnabled = !GameSettings.SoundFXEnabled;
				SoundManager.Instance.SoundEnabled = GameSettings.SoundFXEnabled;
				ChangeButtonState(Elements["SoundEffects"].gameObject, GameSettings.SoundFXEnabled);
				// When effects are turned off, two named loops are stopped by hand. When they are
				// turned back on, a Sun object in the scene, if one exists, is told to restart its
				// sound.
				if (!GameSettings.SoundFXEnabled)
				{
					SoundManager.Instance.StopSound("EngineLoop");
					SoundManager.Instance.StopSound("Snore");
				}
				else
				{
					Sun sun = FindObjectOfType(typeof(Sun)) as Sun;
					
					if (sun != null)
					{
						sun.OnSoundEnabled();
					}
				}

			}
			if (element.name == "HD")
			{
				GameSettings.ShowHD = !GameSettings.ShowHD;
				ChangeButtonState(Elements["HD"].gameObject, GameSettings.ShowHD);
				ShowInfoDialog(LanguageManager.Instance.Text[404]);
			}
			if (element.name == "Language")
			{
				// The language is advanced locally and applied at once, before the server confirms
				// it. If the sync fails, OnOptionSynchronized steps back with GetPrevLanguage.
				Language nextLanguage = GetNextLanguage((Language)GameSettings.CurrentLanguage);
				
				GameSettings.CurrentLanguage = (int)nextLanguage;
				ChangeLanguage(nextLanguage);

				OptionsSynchronizer.Instance.SynchronizeOption(
                    OptionsSynchronizer.SynchValueType.SYNCH_LANGUAGE,
                    getLanguageCode(nextLanguage),
					IsButtonStateOn(Elements["Notifications"].gameObject),
					IsButtonStateOn(Elements["CanBeRandom"].gameObject),
                    true);
				CurrentPlayer.WeaponsTimer.SetNotifications();
			}
			if (element.name == "RestoreNonConsumables")
			{
				RestoreNonConsumables();
			}
			if (element.name == "ChangePlayer")
			{
				ChangePlayer();
			}
			if (element.name == "PrivacyButton")
			{
				ShowPrivacyPolicy();
			}
			if (element.name == "AboutButton")
			{
				Credits.Show();
			}
			if (element.name == "SupportButton")
			{
                IXMEROSupport.Instance.OpenSupportForm(IXMEROSupport.Instance.CreatePOSTFormContents(), IXMEROSupport.supportUrl, IXMEROSupport.supportCloseUrl);
			}
		}
		ManagedInputField.Operation operation;
		operation = ((ManagedInputField)Elements["AdvanceNickChange"]).ProcessThisInput(MenuManager, element, evt);
		if (operation != ManagedInputField.Operation.None)
		{
			string new_nick = ((InputField)Elements["NickInput"]).Text;
			// All spaces are removed before comparing, so " ab c " is checked and sent as "abc".
			new_nick = new_nick.Replace(" ",string.Empty);
			if (operation == ManagedInputField.Operation.OkButton) 
			{
				// OK with an empty nick, or the same as the current one, does not send. It clears
				// the field, closes it and redraws the current nick.
				if (!string.IsNullOrEmpty(new_nick) && new_nick != SFSAPIData.Nick())
				{
					SendNewNickname(new_nick);
				}
				else                                          
				{
					((InputField)Elements["NickInput"]).SetText(string.Empty);
					((ManagedInputField)Elements["AdvanceNickChange"]).FinishInput();
					SetNicknameInputText();
				}
			}
			if (operation == ManagedInputField.Operation.Closed)
			{
				// Closing the field keeps a new, different nick in place, so it still counts as an
				// unconfirmed change. Only empty or unchanged text is reset.
				if (string.IsNullOrEmpty(new_nick) || new_nick == SFSAPIData.Nick())
				{
					((InputField)Elements["NickInput"]).SetText(string.Empty);
					((ManagedInputField)Elements["AdvanceNickChange"]).FinishInput();
					SetNicknameInputText();
				}
			
			}
			if (operation == ManagedInputField.Operation.Open)
			{
				((InputField)Elements["NickInput"]).SetText(string.Empty);
			}
		}
		
		operation = ((ManagedInputField)Elements["AdvanceEmailChange"]).ProcessThisInput(MenuManager, element, evt);
		if (operation != ManagedInputField.Operation.None)
		{
			string new_email = ((InputField)Elements["EmailInput"]).Text;
			if (operation == ManagedInputField.Operation.OkButton) 
			{
				Debug.Log("MAIL = " + new_email);
				if (!string.IsNullOrEmpty(new_email) && new_email != SFSAPIData.Email())
				{
					SendNewEmail(new_email);
				}
				else                                          
				{
					((InputField)Elements["EmailInput"]).SetText(string.Empty);
					((ManagedInputField)Elements["AdvanceEmailChange"]).FinishInput();
					SetEmailInputText();
				}
			}
			if (operation == ManagedInputField.Operation.Closed)
			{
				// Closing also resets when the field still holds the "no email" prompt, so an
				// untouched field is not taken for an edit.
				if (string.IsNullOrEmpty(new_email) || new_email == SFSAPIData.Email() || new_email == LanguageManager.Instance.Text[87])
				{
					((InputField)Elements["EmailInput"]).SetText(string.Empty);
					((ManagedInputField)Elements["AdvanceEmailChange"]).FinishInput();
					SetEmailInputText();
				}
			}
			if (operation == ManagedInputField.Operation.Open)
			{
				((InputField)Elements["EmailInput"]).SetText(string.Empty);
			}
		}
		
		// Opening the password editor swaps the resting display. The repeat field turns into an
		// unmasked prompt, and the first field becomes an empty masked box for typing.
		if (element.name == "Password" &&
			evt.Type == MenuEventType.Special &&
			evt.SpecialValue == (int)SpecialValue.ButtonUp && 
			!((ManagedInputField)Elements["AdvancePassword"]).IsVisible())
		{
			((InputField)Elements["RepeatPasswordInput"]).Password = false;
			((InputField)Elements["RepeatPasswordInput"]).SetText(LanguageManager.Instance.Text[89]);
			((InputField)Elements["PasswordInput"]).Password = true;
			((InputField)Elements["PasswordInput"]).SetText(string.Empty);
		}
		
		operation = ((ManagedInputField)Elements["AdvancePassword"]).ProcessThisInput(MenuManager, element, evt);
		if (operation != ManagedInputField.Operation.None)
		{
			string new_password = ((InputField)Elements["PasswordInput"]).Text;
			string new_password_confirm = ((InputField)Elements["RepeatPasswordInput"]).Text;
			// Closing the first password field moves focus straight to the repeat field. It clears
			// the label text if it was left there, and clears and masks the repeat field.
			if (operation == ManagedInputField.Operation.Closed && element.name == "PasswordInput")
			{
				if (new_password == LanguageManager.Instance.Text[177])
				{
					((InputField)Elements["PasswordInput"]).SetText(string.Empty);
				}
				((InputField)Elements["RepeatPasswordInput"]).Password = true;
				((InputField)Elements["RepeatPasswordInput"]).SetText(string.Empty);
				((ManagedInputField)Elements["AdvancePassword"]).StartInput("RepeatPasswordInput");
			}
			
			
			if (operation == ManagedInputField.Operation.Closed && element.name == "RepeatPasswordInput")
			{
				if (new_password_confirm == LanguageManager.Instance.Text[89])
				{
					((InputField)Elements["RepeatPasswordInput"]).SetText(string.Empty);
				}
				// When both fields are left empty, the resting display is restored instead of
				// keeping the editor state.
				if (new_password == string.Empty && new_password_confirm == string.Empty)
				{
					SetPasswordInputText();
				}
			}
			
			if (operation == ManagedInputField.Operation.OkButton) 
			{
				// If nothing unconfirmed is pending, OK only restores the resting display.
				// Otherwise mismatched entries show an error and matching ones are sent. Both
				// fields are cleared in either case. The server result is handled later in
				// OnOptionSynchronized.
				if (IsAccountDataChangedLocally())
				{
					if (new_password != new_password_confirm)
					{
						ShowInfoDialog(LanguageManager.Instance.Text[243]);
					}
					else
					{
						SendNewPassword(new_password);
					}
					((InputField)Elements["PasswordInput"]).SetText(string.Empty);
					((InputField)Elements["RepeatPasswordInput"]).SetText(string.Empty);
					((ManagedInputField)Elements["AdvancePassword"]).FinishInput();
					SetPasswordInputText();
				}
				else
				{
					SetPasswordInputText();
				}
			}
		}
	}
	
	public override void OnUncaughtEvent(MenuEvent evt)
	{
		// Input is ignored while the loading overlay is shown.
		if (Loading.Instance.IsEnabled)
		{
			return;
		}
		if (evt.Type == MenuEventType.Back)
		{
			// Back behaves like a slider close. It asks first when account edits are unconfirmed.
			// It closes directly only when no such dialog is already open, so pressing Back twice
			// does not close past the dialog.
			if (IsAccountDataChangedLocally())
			{
				isValuesChangedQuestionVisible = true;
				ShowDialog(LanguageManager.Instance.Text[235], delegate(DialogWindow dialog, int button) 
					{ 
						isValuesChangedQuestionVisible = false; 
						if (button == DialogWindow.DIALOG_BUTTON_1) 
						{ 
							CloseSlider("TopSlider");
							FinishAllInputs();
						} 
					}, 
					DialogWindow.DIALOG_BUTTON_1, 
					DialogWindow.DIALOG_BUTTON_2);
			}
			else if (!isValuesChangedQuestionVisible)
			{
				CloseSlider("TopSlider");
				FinishAllInputs();
			}
		}
	}
	
	private void ShowPrivacyPolicy()
	{
        String stubUrl = "http://studio.example/privacy/";
		Application.OpenURL(stubUrl);
    }
	
	private void RestoreNonConsumables()
	{
		// The callback may report several products. Each purchased one marks its tank as owned and
		// reloads the Shop menu so it shows the new ownership.
		ShopHelper.Instance.RestoreNonConsumables(delegate(ShopPurchaseStatus status, int count, string price, int productIndex) 
			{
				if (status == ShopPurchaseStatus.Purchased)
				{
					CurrentPlayer.VirtualGoods.MarkTankAsBought(GetTankTypeByShopIndex(productIndex));
					(MainMenuManager.Instance.Menus["Shop"].EventCallback as ShopMenu).ReloadMenu();
				}
			});
	}
	
	/// <summary>
	/// Maps a shop product index to a tank: 5→Tank5, 6→Tank7, 7→Tank11. Any other index also gives
	/// Tank5.
	/// </summary>
	private TankType GetTankTypeByShopIndex(int index)
	{
		switch (index)
		{
			case 5:
				return TankType.Tank5;
			case 6:
				return TankType.Tank7;
			case 7:
				return TankType.Tank11;
			default:
				return TankType.Tank5;
		}
	}
	
	private void ChangePlayer()
	{
		((ProcedurallyAnimatedButton)Elements["ChangePlayer"]).CancelPress();
		((ProcedurallyAnimatedButton)Elements["ChangePlayer"]).CancelTransform();
		// The press animation and transform are cancelled and the tint reset before the dialog
		// opens, so the button does not stay in its pressed look.
		Elements["ChangePlayer"].gameObject.GetComponent<tk2dSprite>().color = Color.white;

		TransformManager.Instance.RemoveAllTransforms();
		Scheduler.Instance.Clear();
		// The dialog lists DIALOG_BUTTON_2 before DIALOG_BUTTON_1. Only DIALOG_BUTTON_1 logs out.
		ShowDialog(LanguageManager.Instance.Text[116], delegate(DialogWindow dialog, int button) 
			{ 
				if (button == DialogWindow.DIALOG_BUTTON_1) 
				{ 
					Logout();
				} 
			}, 
			DialogWindow.DIALOG_BUTTON_2, 
			DialogWindow.DIALOG_BUTTON_1);
	}
	
	private void Logout()
	{
		Loading.Instance.Show(TankLoading.LoggingOut, TankLoading.Small, string.Empty);
		showPlainTextPassword = false;
		Window.MoveToPositionImmediately(Window.Minimum);
		LoginManager.Instance.Logout();
		// InitMenu is set to LoginMenu only around the LoadScene call and set back to WelcomeMenu
		// right after. The LoginMenu value therefore applies only to this logout load.
		Scene loginScene = GameObject.Find("LoginScene").GetComponent<Scene>();
		loginScene.InitMenu = "LoginMenu";
		SceneManager.Instance.LoadScene("LoginScene");
		loginScene.InitMenu = "WelcomeMenu";
	}

	/// <summary>
	/// True if any of the three account editors holds unconfirmed text. Every check runs with no
	/// early return.
	/// </summary>
	private bool IsAccountDataChangedLocally()
	{
		bool toReturn = false;
		if (((ManagedInputField)Elements["AdvanceNickChange"]).HasUnconfirmedChanges())
		{
			toReturn = true;
		}
		if (((ManagedInputField)Elements["AdvanceEmailChange"]).HasUnconfirmedChanges())
		{
			toReturn = true;
		}
		if (((ManagedInputField)Elements["AdvancePassword"]).HasUnconfirmedChanges())
		{
			toReturn = true;
		}
		return toReturn;
	}

	/// <summary>
	/// UpdateLanguageButton switches LanguageManager to the new language. All menus are then marked
	/// stale so they re-render, and this menu translates and refreshes itself.
	/// </summary>
	private void ChangeLanguage(Language language)
	{
		UpdateLanguageButton(language);
		TankMenu.NotifyAllMenusRendererNonActual();
		Translate();
		RefreshTankMenu();
	}
	
	/// <summary>
	/// Text lengths change with the language, so the layout, button lists, toggle states and input
	/// texts are all rebuilt. Children that define RefreshDescription are then asked to update, and
	/// DontRequireReceiver stops an error on children that lack it.
	/// </summary>
	public override void AfterTranslation(Language language)
	{
		FitToResolution();
		SetButtons();
		SetButtonStates();
		SetTexts();
		BroadcastMessage("RefreshDescription", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Turns a two-letter code into a Language. Unknown codes, including null, fall to English.
	/// Example: "pt" gives Brazilian.
	/// </summary>
	public static Language GetLanguageForCode(string code)
	{
		Language language = Language.English;
		switch (code)
		{
			case "pl":
				language = Language.Polish;
				break;
			case "tr":
				language = Language.Turkish;
				break;
			case "es":
				language = Language.Spanish;
				break;
			case "pt":
				language = Language.Brazilian;
				break;
			case "de":
				language = Language.German;
				break;
			case "en":
				language = Language.English;
				break;
			case "fr":
				language = Language.Francis;
				break;
			case "ru":
				language = Language.Russian;
				break;
			case "it":
				language = Language.Italian;
				break;
			default:
				language = Language.English;
				break;
		}
		
		return language;
	}
	
	/// <summary>
	/// The reverse of GetLanguageForCode. Five languages are mapped by hand. All others take the
	/// first two letters of their enum name in lower case, so English gives "en", Francis "fr",
	/// Italian "it" and Russian "ru", which GetLanguageForCode maps back.
	/// </summary>
	public static string getLanguageCode(Language language)
	{
		string code = null;
		switch (language)
		{
			case Language.Polish:
				code = "pl";
				break;
			case Language.Turkish:
				code = "tr";
				break;
			case Language.Spanish:
				code = "es";
				break;
			case Language.Brazilian:
				code = "pt";
				break;
			case Language.German:
				code = "de";
				break;
			default:
				code = language.ToString().ToLower().Substring(0, 2);
				break;
		}
		return code;
	}
	
	/// <summary>
	/// Finds the language's position in LANGUAGE_ORDER and returns the one before it, wrapping from
	/// the first to the last. If the language is not in the array, index ends at Length, and the
	/// step back gives the last entry. Example: Francis at 1 gives English, and English at 0 gives
	/// Brazilian.
	/// </summary>
	private Language GetPrevLanguage(Language currentLanguage)
	{
		int index = 0;
		for (int i = 0; i < LANGUAGE_ORDER.Length; i++)
		{
			if (LANGUAGE_ORDER[i] == currentLanguage)
			{
				break;
			}
			index++;
		}
		index--;
		if (index < 0)
		{
			index = LANGUAGE_ORDER.Length - 1;
		}
		return LANGUAGE_ORDER[index];
	}
	
	private Language GetNextLanguage(Language currentLanguage)
	{
		int index = 0;
		for (int i = 0; i < LANGUAGE_ORDER.Length; i++)
		{
			if (LANGUAGE_ORDER[i] == currentLanguage)
			{
				break;
			}
			index++;
		}
		// Wraps from the last entry to the first: Brazilian at 8 gives (8+1)%9 = 0, English. A
		// language not in the array leaves index at 9, which gives 1, Francis.
		index = (index + 1) % LANGUAGE_ORDER.Length;
		return LANGUAGE_ORDER[index];
	}
	
	/// <summary>
	/// Besides relabelling the button, this sets the global LanguageManager language. Every caller
	/// of this method therefore changes the active language too.
	/// </summary>
	private void UpdateLanguageButton(Language language)
	{
		LanguageManager.Instance.CurrentLanguage = language;
		tk2dTextMesh mesh = Elements["Language"].transform.FindChild("LangName").GetComponent<tk2dTextMesh>();
		string stringValue = string.Empty;
		switch (language)
		{
			case Language.English:
				stringValue = LanguageManager.Instance.Text[76];
				break;
			case Language.Francis:
				stringValue = LanguageManager.Instance.Text[77];
				break;
			case Language.Italian:
				stringValue = LanguageManager.Instance.Text[78];
				break;
			case Language.German:
				stringValue = LanguageManager.Instance.Text[79];
				break;
			case Language.Spanish:
				stringValue = LanguageManager.Instance.Text[80];
				break;
			case Language.Russian:
				stringValue = LanguageManager.Instance.Text[82];
				break;
			case Language.Polish:
				stringValue = LanguageManager.Instance.Text[81];
				break;
			case Language.Turkish:
				stringValue = LanguageManager.Instance.Text[389];
				break;
			case Language.Brazilian:
				stringValue = LanguageManager.Instance.Text[388];
				break;
			default:
				stringValue = LanguageManager.Instance.Text[76];
				break;
		}
		mesh.text = stringValue;
		mesh.Commit();
	}
	
	/// <summary>
	/// The toggle's state is read from its displayed label. It counts as on only if the label
	/// equals the localized text that ChangeButtonState writes for on.
	/// </summary>
	private bool IsButtonStateOn(GameObject button)
	{
		tk2dTextMesh mesh = button.transform.FindChild("State").GetComponent<tk2dTextMesh>();
		return mesh.text == LanguageManager.Instance.Text[74];
	}
	
	/// <summary>
	/// Switches the icon, colours and on/off label. When no sprite id is found, the icon, colours
	/// and label stay as they were and only the two meshes are committed.
	/// </summary>
	private void ChangeButtonState(GameObject button, bool stateOn)
	{
		tk2dTextMesh textMesh = button.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh stateMesh = button.transform.FindChild("State").GetComponent<tk2dTextMesh>();
		tk2dSprite iconSprite = button.transform.FindChild("Icon").GetComponent<tk2dSprite>();
		int spriteId = GetSpriteIdForState(button, stateOn);
		if (spriteId != -1)
		{
			iconSprite.spriteId = spriteId;
			if (stateOn)
			{
				textMesh.color = new Color32(0x58, 0x41, 0x1E, 0xFF);
				stateMesh.color = new Color32(0x67, 0xD2, 0x09, 0xFF);
				stateMesh.text = LanguageManager.Instance.Text[74];
			}
			else
			{
				textMesh.color = new Color32(0xA7, 0xA7, 0x9D, 0xFF);
				stateMesh.color = new Color32(0xA7, 0xA7, 0x9D, 0xFF);
				stateMesh.text = LanguageManager.Instance.Text[75];
			}
		}
		stateMesh.Commit();
		textMesh.Commit();
	}
	
	/// <summary>
	/// Picks the icon sprite by button name, adding "_off" for the off state. Example: AmbientSound
	/// off looks up "ico_ambient_off". For a name not listed, the on state leaves the stub empty
	/// and returns -1, while the off state looks up "_off".
	/// </summary>
	private int GetSpriteIdForState(GameObject button, bool stateOn)
	{
		tk2dSprite sprite = button.transform.FindChild("Icon").GetComponent<tk2dSprite>();
		string stubName = string.Empty;
		int spriteId = -1;
		if (button.name == "AmbientSound")
		{
			stubName = "ico_ambient";
		}
		else
		if (button.name == "Notifications")
		{
			stubName = "ico_notification";
		}
		else
		if (button.name == "SoundEffects")
		{
			stubName = "ico_sound";
		}
		else
		if (button.name == "HD")
		{
			stubName = "ico_hd";
		}
		else
		if (button.name == "CanBeRandom")
		{
			stubName = "ico_random";
		}
		if (!stateOn)
		{
			stubName += "_off";
		}
		if (!string.IsNullOrEmpty(stubName))
		{
			spriteId = sprite.GetSpriteIdByName(stubName);
		}
		return spriteId;
	}
	
	private void SendNewNickname(string nick)
	{
        // Checked in order. Over 15 characters resets the field and shows an error, so a
        // 16-character nick never reaches the validator. A valid nick is sent. A nick of at least
        // 3 characters that has a letter but fails the illegal-character check shows its own
        // message and keeps the text for editing. Anything else resets the field and shows a
        // general error.
        if (nick.Length > 15)
        {
            ((InputField)Elements["NickInput"]).SetText(string.Empty);
            ((ManagedInputField)Elements["AdvanceNickChange"]).FinishInput();
            SetNicknameInputText();
            ShowInfoDialog(LanguageManager.Instance.Text[93]);
        }
        else if (InputFieldValidation.Instance.nickValid(nick))
        {
            OptionsSynchronizer.Instance.SynchronizeOption(OptionsSynchronizer.SynchValueType.SYNCH_NICK, nick,
				IsButtonStateOn(Elements["Notifications"].gameObject),
				IsButtonStateOn(Elements["CanBeRandom"].gameObject),
				true);
		}
        else if (
                (nick.Length >= 3) &&
                InputFieldValidation.Instance.checkIfNickContainsAnyLetter(nick) &&
                InputFieldValidation.Instance.checkIfNickContainsIllegalCharacters(nick)
            )
        {
            ShowInfoDialog(LanguageManager.Instance.Text[408]);
        }
        else
        {
            ((InputField)Elements["NickInput"]).SetText(string.Empty);
            ((ManagedInputField)Elements["AdvanceNickChange"]).FinishInput();
            SetNicknameInputText();
            ShowInfoDialog(LanguageManager.Instance.Text[238]);
        }
    }
	
	private void SendNewEmail(string email)
	{
		// An invalid email is dropped: the field is reset and closed before the error shows. A
		// valid email is left open until OnOptionSynchronized closes it.
		if (InputFieldValidation.Instance.emailValid(email))
		{
			OptionsSynchronizer.Instance.SynchronizeOption(OptionsSynchronizer.SynchValueType.SYNCH_EMAIL, email,
				IsButtonStateOn(Elements["Notifications"].gameObject),
				IsButtonStateOn(Elements["CanBeRandom"].gameObject),
				true);
		}
		else
		{
			((InputField)Elements["EmailInput"]).SetText(string.Empty);
			((ManagedInputField)Elements["AdvanceEmailChange"]).FinishInput();
			SetEmailInputText();
			ShowInfoDialog(LanguageManager.Instance.Text[241]);
		}
	}
	
	private void SendNewPassword(string password)
	{
		// An invalid password only redraws the resting display and shows an error. The fields were
		// already cleared by the OK handler.
		if (InputFieldValidation.Instance.passwordValid(password))
		{
			OptionsSynchronizer.Instance.SynchronizeOption(OptionsSynchronizer.SynchValueType.SYNCH_PASSWORD, password,
				IsButtonStateOn(Elements["Notifications"].gameObject),
				IsButtonStateOn(Elements["CanBeRandom"].gameObject),
				true);
		}
		else
		{
			SetPasswordInputText();
			ShowInfoDialog(LanguageManager.Instance.Text[244]);
		}
	}
	
	/// <summary>
	/// Receives every sync result. On success it clears and closes the matching editor and
	/// confirms. On failure it resets the editor, or reverts settings that were applied
	/// optimistically, using the values that were sent.
	/// </summary>
	public void OnOptionSynchronized(bool success, OptionsSynchronizer.SynchValueType type, string optionValue, bool pushEnabled, bool allowRandomEnabled)
	{
		if (success)
		{
			if (type == OptionsSynchronizer.SynchValueType.SYNCH_PASSWORD)
			{
				playerPasswordWasChanged = true;
				// optionValue is kept as the known password, so SetPasswordInputText shows it
				// masked in place of the filler.
				playerPassword = optionValue;
				((InputField)Elements["PasswordInput"]).SetText(string.Empty);
				((InputField)Elements["RepeatPasswordInput"]).SetText(string.Empty);
				((ManagedInputField)Elements["AdvancePassword"]).FinishInput();
				showPlainTextPassword = false;
				SetPasswordInputText();
				ShowInfoDialog(LanguageManager.Instance.Text[242]);
			}
			else if (type == OptionsSynchronizer.SynchValueType.SYNCH_NICK)
			{
				((InputField)Elements["NickInput"]).SetText(string.Empty);
				((ManagedInputField)Elements["AdvanceNickChange"]).FinishInput();
				SetNicknameInputText();
				FillPlayerInfo();
				ShowInfoDialog(LanguageManager.Instance.Text[236]);
			}
			else if (type == OptionsSynchronizer.SynchValueType.SYNCH_EMAIL)
			{
				((InputField)Elements["EmailInput"]).SetText(string.Empty);
				((ManagedInputField)Elements["AdvanceEmailChange"]).FinishInput();
				SetEmailInputText();
				ShowDialog(LanguageManager.Instance.Text[239], delegate(DialogWindow dialog, int button) 
					{ 
						// After an email change is confirmed, the world scene is told to log out
						// and the menu scene reloads the friends list. Other scenes do nothing.
						if (button == DialogWindow.DIALOG_OK) 
						{ 
							if (SceneManager.Instance.CurrentSceneName == "WorldScene") {
								Lobby.NotifyLogout();
							}
							else if (SceneManager.Instance.CurrentSceneName == "MenuScene"){
								((Lobby)MainMenuManager.Instance.Menus["Lobby"].EventCallback).LoadFriendsList();
							}
 
						} 
					}, 
					DialogWindow.DIALOG_OK);
			}
		}
		else
		{
			if (type == OptionsSynchronizer.SynchValueType.SYNCH_NICK)
			{
				((InputField)Elements["NickInput"]).SetText(string.Empty);
				((ManagedInputField)Elements["AdvanceNickChange"]).FinishInput();
				SetNicknameInputText();
				ShowInfoDialog(LanguageManager.Instance.Text[237]);
			}
			else if (type == OptionsSynchronizer.SynchValueType.SYNCH_PASSWORD)
			{
				SetPasswordInputText();
			}
			else if (type == OptionsSynchronizer.SynchValueType.SYNCH_EMAIL)
			{
				((InputField)Elements["EmailInput"]).SetText(string.Empty);
				((ManagedInputField)Elements["AdvanceEmailChange"]).FinishInput();
				SetEmailInputText();
				ShowInfoDialog(LanguageManager.Instance.Text[240]);
			}
			else if (type == OptionsSynchronizer.SynchValueType.SYNCH_LANGUAGE)
			{
				// optionValue is the code of the language that failed. Stepping back one place in
				// LANGUAGE_ORDER restores the language GetNextLanguage moved away from. Example:
				// English then Francis, "fr" fails, and GetPrevLanguage(Francis) gives English.
				Language langToReturn = GetPrevLanguage(GetLanguageForCode(optionValue));
				GameSettings.CurrentLanguage = (int)langToReturn;
				ChangeLanguage(langToReturn);
			}
			else if (type == OptionsSynchronizer.SynchValueType.SYNCH_NOTIFICATIONS)
			{
				// pushEnabled is the value that was sent, so inverting it restores the earlier
				// setting. SetButtonStates then repaints the button to match.
				GameSettings.PushEnabled = !pushEnabled;
				SetButtonStates();
			}
			else if (type == OptionsSynchronizer.SynchValueType.SYNCH_ALLOW_RANDOM)
			{
				GameSettings.CanBeRandom = !allowRandomEnabled;
				SetButtonStates();
			}
		}
	}
	
	/// <summary>
	/// Stores a password to be shown unmasked. It takes effect the next time SetPasswordInputText
	/// runs.
	/// </summary>
	public void ShowPlainTextPassword(string password)
	{
		showPlainTextPassword = true;
		playerPassword = password;
	}
	
	private void OnWindowClose()
	{
		// Warns with a fixed message when account edits are still unconfirmed, and always turns
		// the plain-text display off.
		if (IsAccountDataChangedLocally())
		{
			ShowInfoDialog("Options has been changed but not synchronized");
		}
		showPlainTextPassword = false;
	}
}
