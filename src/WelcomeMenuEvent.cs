/*
 * Runs the first menu of the login scene. It offers login, a tutorial start that registers and
 * logs in, and a privacy page, and it asks before quitting on Back. On load it activates tutorial
 * mode, resets the shop's swipe state and shows the asset bundle error once.
 */
using UnityEngine;

public class WelcomeMenuEvent : LoginSceneMenuEvent
{
	private void Start()
	{
	}

	public override void Initialize()
	{
		Translate();
		FitToResolution();
	}

	private void LanguageDetection()
	{
		Language currentLanguage;
		// Maps the device language to a game language, treating Portuguese as Brazilian and any
		// unlisted language as English, then stores the result in the language manager and, as an
		// int, in the settings.
		switch (Application.systemLanguage)
		{
		case SystemLanguage.English:
			currentLanguage = Language.English;
			break;
		case SystemLanguage.French:
			currentLanguage = Language.Francis;
			break;
		case SystemLanguage.Spanish:
			currentLanguage = Language.Spanish;
			break;
		case SystemLanguage.Polish:
			currentLanguage = Language.Polish;
			break;
		case SystemLanguage.German:
			currentLanguage = Language.German;
			break;
		case SystemLanguage.Italian:
			currentLanguage = Language.Italian;
			break;
		case SystemLanguage.Portuguese:
			currentLanguage = Language.Brazilian;
			break;
		case SystemLanguage.Turkish:
			currentLanguage = Language.Turkish;
			break;
		case SystemLanguage.Russian:
			currentLanguage = Language.Russian;
			break;
		default:
			currentLanguage = Language.English;
			break;
		}
		LanguageManager.Instance.CurrentLanguage = currentLanguage;
		GameSettings.CurrentLanguage = (int)currentLanguage;
	}

	public override void OnLoad()
	{
		TutorialMode.ActivateTutorial();
		(MainMenuManager.Instance.Menus["Shop"].EventCallback as ShopMenu).ResetShopSwipesState();
		if (AssetBundleLoader.ShouldShowErrorWindow)
		{
			// The flag is cleared before the dialog opens so the error shows only once.
			AssetBundleLoader.ShouldShowErrorWindow = false;
			ShowInfoDialog(LanguageManager.Instance.Text[411]);
		}
	}

	private void FitToResolution()
	{
		base.FitToResolution();
		Elements["ShowLoginViewButton"].GenerateTouchbox();
		Elements["ShowTutorialButton"].GenerateTouchbox();
	}

	public override void OnMenuEvent(MenuElement element, MenuEvent evt)
	{
		// Each named button acts only on a special event whose value is 2.
		if (element.name == "ShowLoginViewButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			ShowLoginView();
		}
		if (element.name == "ShowTutorialButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			ShowTutorial();
		}
		if (element.name == "PrivacyPolicyButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			ShowPrivacyPolicy();
		}
	}

	public override void OnUncaughtEvent(MenuEvent evt)
	{
		if (evt.Type == MenuEventType.Back)
		{
			ShowDialog(LanguageManager.Instance.Text[321], delegate(DialogWindow dialog, int button)
			{
				// Only button 0 quits the application.
				if (button == 0)
				{
					Application.Quit();
				}
			}, 0, 1);
		}
	}

	/// <summary>
	/// Slides to the login menu with MoveMenuToLeft, so in the login scene the login menu enters
	/// from the right while this menu leaves to the left.
	/// </summary>
	private void ShowLoginView()
	{
		(TransitionManager as TankMenuTransition).ChangeMenu("LoginMenu", null, TankMenuTransition.TransitionType.MoveMenuToLeft);
	}

	private void ShowTutorial()
	{
		Loading.Instance.Show(TankLoading.Logging, 1, LanguageManager.Instance.Text[279]);
		LoginManager.Instance.loginType = LoginManager.LoginType.REGISTER_AND_LOGIN;
		LoginManager.Instance.RegisterAndLogin();
	}

	private void ShowPrivacyPolicy()
	{
		string url = "http://studio.example/privacy/";
		Application.OpenURL(url);
	}
}
