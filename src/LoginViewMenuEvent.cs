/*
 * Drives the login menu, where a player enters an email or a nick or picks Facebook. Input is
 * checked locally, then LoginManager receives the login type and identifier and starts an
 * existence check or a Facebook login, and its reply handling moves on to the password menu or
 * shows the result. Both managed input fields see every menu event and show localized placeholder
 * text. That text is cleared when the player starts typing and restored by InitFields on load and
 * on each transition into this menu.
 */
using UnityEngine;

public class LoginViewMenuEvent : LoginSceneMenuEvent
{
	private void Start()
	{
	}

	/// <summary>
	/// Calls this class's FitToResolution, which hides the base one and builds on its returned
	/// scale.
	/// </summary>
	public override void Initialize()
	{
		FitToResolution();
	}

	public override void OnLoad()
	{
		Loading.Instance.Hide(TankLoading.LoggingOut);
		InitFields();
	}

	public override void BeforeTransition(bool isDestination)
	{
		if (isDestination)
		{
			InitFields();
		}
	}

	/// <summary>
	/// Puts the placeholder texts back and resets both managed fields, so returning to the menu
	/// shows an empty form.
	/// </summary>
	private void InitFields()
	{
		(Elements["EnterNickText"] as InputField).SetText(LanguageManager.Instance.Text[306]);
		(Elements["AdvancedNickField"] as ManagedInputField).Reset();
		(Elements["AdvancedNickField"] as ManagedInputField).FinishInput();
		(Elements["EnterMailText"] as InputField).SetText(LanguageManager.Instance.Text[305]);
		(Elements["AdvancedEmailField"] as ManagedInputField).Reset();
		(Elements["AdvancedEmailField"] as ManagedInputField).FinishInput();
	}

	private void FitToResolution()
	{
		// Each touch box is sized by the frame's x scale from the base layout, so it stays in
		// proportion with the scaled frame.
		Vector3 scale = base.FitToResolution();
		Elements["EmailInputField"].ResizeTouchBox(scale.x);
		Elements["NickInputField"].ResizeTouchBox(scale.x);
		Elements["LoginFBButton"].ResizeTouchBox(scale.x);
		Elements["EmailButtonOk"].ResizeTouchBox(scale.x);
		Elements["NickButtonOk"].ResizeTouchBox(scale.x);
		Elements["EnterMailText"].GenerateTouchbox();
		Elements["EnterMailText"].GenerateTouchbox(Elements["EnterMailText"].transform.parent.renderer.bounds);
		Elements["EnterNickText"].GenerateTouchbox(Elements["EnterNickText"].transform.parent.renderer.bounds);
		Vector3 localPosition = Elements["LoginFBButton"].transform.localPosition;
		localPosition.x = -0.004f;
		Elements["LoginFBButton"].transform.localPosition = localPosition;
		// The back button is placed again with the same frame-row formula as the base layout,
		// measured against the frame as scaled here.
		GameObject backButton = base.transform.FindChild("BackButton").gameObject;
		if (backButton != null)
		{
			GridTexture frameGrid = base.transform.FindChild("Frame").GetComponent<GridTexture>();
			float frameHeight = frameGrid.RowHeights[0] + frameGrid.RowHeights[1] + frameGrid.RowHeights[2];
			float backButtonTop = 0.866f * frameGrid.RowHeights[0];
			PositionHelper.AdjustElement(backButton, PositionHelper.Top, frameGrid.gameObject, new Vector3(0f, 1f - backButtonTop / frameHeight, 0f), Axis.Y);
		}
	}

	public override void OnMenuEvent(MenuElement element, MenuEvent evt)
	{
		if (element.name == "LoginFBButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			LoginByFacebook();
		}
		if (element.name == "BackButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			GoToPreviousScreen();
		}
		// Every event passes through both managed fields. An OkButton result from one submits that
		// field's text.
		switch ((Elements["AdvancedEmailField"] as ManagedInputField).ProcessThisInput(MenuManager, element, evt))
		{
		case ManagedInputField.Operation.OkButton:
			LoginByMail((Elements["EnterMailText"] as InputField).Text);
			break;
		}
		// Special value 3 clears the field when it is empty or still shows the placeholder; value
		// 0 clears only the placeholder and also finishes the managed input.
		if (element.name == "EnterMailText" && evt.Type == MenuEventType.Special && evt.SpecialValue == 3)
		{
			InputField mailField = Elements["EnterMailText"] as InputField;
			if (string.IsNullOrEmpty(mailField.Text) || mailField.Text == LanguageManager.Instance.Text[305])
			{
				mailField.SetText(string.Empty);
			}
		}
		if (element.name == "EnterMailText" && evt.Type == MenuEventType.Special && evt.SpecialValue == 0)
		{
			InputField mailField = Elements["EnterMailText"] as InputField;
			if (mailField.Text == LanguageManager.Instance.Text[305])
			{
				mailField.SetText(string.Empty);
				(Elements["AdvancedEmailField"] as ManagedInputField).FinishInput();
			}
		}
		switch ((Elements["AdvancedNickField"] as ManagedInputField).ProcessThisInput(MenuManager, element, evt))
		{
		case ManagedInputField.Operation.OkButton:
			LoginByNickname((Elements["EnterNickText"] as InputField).Text);
			break;
		}
		if (element.name == "EnterNickText" && evt.Type == MenuEventType.Special && evt.SpecialValue == 3)
		{
			InputField nickField = Elements["EnterNickText"] as InputField;
			if (string.IsNullOrEmpty(nickField.Text) || nickField.Text == LanguageManager.Instance.Text[306])
			{
				nickField.SetText(string.Empty);
			}
		}
		if (element.name == "EnterNickText" && evt.Type == MenuEventType.Special && evt.SpecialValue == 0)
		{
			InputField nickField = Elements["EnterNickText"] as InputField;
			if (nickField.Text == LanguageManager.Instance.Text[306])
			{
				nickField.SetText(string.Empty);
				(Elements["AdvancedNickField"] as ManagedInputField).FinishInput();
			}
		}
	}

	public override void OnUncaughtEvent(MenuEvent evt)
	{
		// A Back event no element handled returns to WelcomeMenu, the same move as the back
		// button.
		if (evt.Type == MenuEventType.Back)
		{
			(TransitionManager as TankMenuTransition).ChangeMenu("WelcomeMenu", null, TankMenuTransition.TransitionType.MoveMenuToRight);
		}
	}

	private void GoToPreviousScreen()
	{
		(TransitionManager as TankMenuTransition).ChangeMenu("WelcomeMenu", null, TankMenuTransition.TransitionType.MoveMenuToRight);
	}

	private void LoginByFacebook()
	{
		// The loader is shown before the request; forceRegister false means a plain Facebook login
		// without the tutorial flag.
		Loading.Instance.Show(TankLoading.Logging, 1, LanguageManager.Instance.Text[279]);
		LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_FB;
		LoginManager.Instance.LoginByFacebook(false);
	}

	private void LoginByMail(string email)
	{
		// A valid email is stored with LOGIN_BY_MAIL before the check, since the existence reply
		// and any retry read both from LoginManager.
		if (InputFieldValidation.Instance.emailValid(email))
		{
			LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_MAIL;
			LoginManager.Instance.Email = email;
			LoginManager.Instance.CheckIfUserExistsByMail(email);
		}
		else
		{
			SoundManager.Instance.PlaySound("Error");
			ShowInfoDialog(LanguageManager.Instance.Text[161]);
		}
	}

	private void LoginByNickname(string nick)
	{
		// Checks run in order, so more than 15 characters fails first even for an otherwise valid
		// nick. Example: a 16-character nick gets Text[93]. A 10-character nick that fails
		// nickValid, has a letter and makes checkIfNickContainsIllegalCharacters return true gets
		// Text[408] without the error sound.
		if (nick.Length > 15)
		{
			SoundManager.Instance.PlaySound("Error");
			ShowInfoDialog(LanguageManager.Instance.Text[93]);
		}
		else if (InputFieldValidation.Instance.nickValid(nick))
		{
			LoginManager.Instance.loginType = LoginManager.LoginType.LOGIN_BY_NICK;
			LoginManager.Instance.Nick = nick;
			LoginManager.Instance.CheckIfUserExistsByNick(nick);
		}
		else if (nick.Length >= 3 && InputFieldValidation.Instance.checkIfNickContainsAnyLetter(nick) && InputFieldValidation.Instance.checkIfNickContainsIllegalCharacters(nick))
		{
			ShowInfoDialog(LanguageManager.Instance.Text[408]);
		}
		else
		{
			SoundManager.Instance.PlaySound("Error");
			ShowInfoDialog(LanguageManager.Instance.Text[238]);
		}
	}

	private void ScrollTest()
	{
		// Fills the scroll window with a three-slot element array, then has the menu manager
		// retrieve elements again before jumping to position 0.5.
		ScrollableWindow scrollableWindow = Elements["Scroll"] as ScrollableWindow;
		scrollableWindow.Elements = new ScrollableWindowElement[3];
		scrollableWindow.EmplaceElements();
		MenuManager.RetrieveElements();
		scrollableWindow.MoveToPositionImmediately(0.5f);
	}
}
