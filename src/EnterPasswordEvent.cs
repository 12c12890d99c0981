/*
 * Password step of the login flow: it greets the nick, clears the field on each visit, and on OK
 * validates the password and logs in by nick or by e-mail, following LoginManager's login type.
 * The back button and any uncaught back event return to LoginMenu. The reset button either opens
 * ResetPasswordMenu or starts a login with an empty password. Field events pass through a
 * ManagedInputField, whose result drives the login and the visibility of the PasswordText hint.
 */
using UnityEngine;

public class EnterPasswordEvent : LoginSceneMenuEvent {

    public tk2dTextMesh PasswordText;

    private void Start() {	
	}
	
	private void Update() {	
	}
    
    public override void Initialize()
    {
        FitToResolution();
    }

    public override void OnLoad() {
        tk2dTextMesh frameText = transform.FindChild("Frame/Text").GetComponent<tk2dTextMesh>();
        frameText.text = LanguageManager.Instance.Text[12].Replace("[NAME]", LoginManager.Instance.Nick);
        frameText.Commit();
    }

    public override void BeforeTransition(bool isDestination) {
        // Runs only when this menu is the destination, so each visit starts with an empty password
        // and no open input.
        if (isDestination) {
            (Elements["EnterPasswordText"] as InputField).SetText(string.Empty);
            (Elements["AdvancedPasswordField"] as ManagedInputField).FinishInput();
        }
    }

    private void FitToResolution() {
        // The base fit returns the scale factor, which the three touch boxes below reuse.
        Vector3 factor = base.FitToResolution();
        Elements["EnterPasswordField"].ResizeTouchBox(factor.x);
        Elements["EnterPasswordText"].ResizeTouchBox(factor.x);
        Elements["EnterPasswordOkButton"].ResizeTouchBox(factor.x);
    }

    public override void OnMenuEvent(MenuElement element, MenuEvent evt) {

        if (element.name == "BackButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2) {
            GoToLoginScreen();
        }
        else if (element.name == "ResetPasswordButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
        {
            ResetPassword();
        }

        // Every event, including back and reset presses, also reaches the managed field. Its
        // result chooses between logging in, hiding PasswordText and showing it again.
        ManagedInputField.Operation operation = (Elements["AdvancedPasswordField"] as ManagedInputField).ProcessThisInput(MenuManager, element, evt);

        switch (operation) {
            case ManagedInputField.Operation.OkButton:
                LoginUsingPassword((Elements["EnterPasswordText"] as InputField).Text);
                break;
            case ManagedInputField.Operation.Open:
                PasswordText.renderer.enabled = false;
                break;
            case ManagedInputField.Operation.Closed:
                // On close, PasswordText reappears only if the typed text is empty or whitespace;
                // for example, "  " trims to "" and shows it.
                PasswordText.renderer.enabled = string.IsNullOrEmpty((Elements["EnterPasswordText"] as InputField).Text.Trim());
                break;
        }
    }
    
    public override void OnUncaughtEvent(MenuEvent evt)
    {
        if (evt.Type == MenuEventType.Back)
        {
            (TransitionManager as TankMenuTransition).ChangeMenu("LoginMenu", null, TankMenuTransition.TransitionType.MoveMenuToRight);
        }
    }
    
    private void ResetPassword() {
        // A nick login without a stored e-mail opens ResetPasswordMenu. A nick login with an
        // e-mail, or an e-mail login, calls the login with an empty password instead. Any other
        // login type does nothing.
        if (LoginManager.Instance.loginType == LoginManager.LoginType.LOGIN_BY_NICK 
            && !LoginManager.Instance.IsEmailForCurrentNick) 
        {
            (TransitionManager as TankMenuTransition).ChangeMenu("ResetPasswordMenu", null, TankMenuTransition.TransitionType.MoveMenuToLeft);
        }
        else if (LoginManager.Instance.loginType == LoginManager.LoginType.LOGIN_BY_NICK 
            && LoginManager.Instance.IsEmailForCurrentNick)
        {
            LoginManager.Instance.LoginByNick(LoginManager.Instance.Nick, string.Empty, false, string.Empty);
        }
        else if (LoginManager.Instance.loginType == LoginManager.LoginType.LOGIN_BY_MAIL)
        {
            LoginManager.Instance.LoginByEmail(LoginManager.Instance.Email, string.Empty, false, LoginManager.Instance.Email);
        }
    }
    
    private void LoginUsingPassword(string password) {
        // An invalid password only shows a message. A valid one is stored on LoginManager before
        // the login call for the current type.
        if (InputFieldValidation.Instance.passwordValid(password)) {
            Loading.Instance.Show(TankLoading.Logging, 1, LanguageManager.Instance.Text[279]);
            LoginManager.Instance.Password = password;

            if (LoginManager.Instance.loginType == LoginManager.LoginType.LOGIN_BY_NICK) {
                LoginManager.Instance.LoginByNick(LoginManager.Instance.Nick, password, false, null);
            }
            else if (LoginManager.Instance.loginType == LoginManager.LoginType.LOGIN_BY_MAIL) {
                LoginManager.Instance.LoginByEmail(LoginManager.Instance.Email, password, false, null);
            }
        }
        else {
            ShowInfoDialog(LanguageManager.Instance.Text[297]);
        }
    }

    private void GoToLoginScreen()
    {
        (TransitionManager as TankMenuTransition).ChangeMenu("LoginMenu", null, TankMenuTransition.TransitionType.MoveMenuToRight);
    }
}
