using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The last menu jobs, as the program joins them: the sliders every TankMenu makes from its
/// prefabs, the summary's Facebook and Twitter shares, the final screen's ad counter, the credits
/// opened from the options and the developer screen that moves the current tank.
/// </summary>
public class Jobs4Tests : GameScene
{
	public Jobs4Tests()
	{
		SFSAPIExtensionResponses.onRequestResponse += Record;

		// As the scenes hold them: the client, the menus, overlays, timers and the sliders' prefabs.
		MakeClient();
		MakeMenuManagers();
		new GameObject("Scheduler").AddComponent<Scheduler>();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		new GameObject("TransformManager").AddComponent<TransformManager>();
		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>();
		MakeSliderPrefab("TopSlider", "Name", "RankNumber", "NextRankNumber", "RankName");
		MakeSliderPrefab("BottomSlider", "Money");
	}

	[Fact]
	public void TankMenuSlidersShowThePlayersNameGoldAndRank()
	{
		SetOffline(false);
		Register();
		InitializeCurrentPlayer();
		CurrentPlayer.Cash = 1234;
		CurrentPlayer.Experience = 150;

		OptionsMenuEvent options = MakeTankMenu("OptionsMenu").AddComponent<OptionsMenuEvent>();
		options.RefreshTankMenu();

		int rank;
		float inRank;
		string rankName;
		GameHelper.GetRankDetails(150, out rank, out rankName, out inRank);
		Assert.Equal(InputFieldValidation.Instance.hideNotAllowedCharacters(SFSAPIData.Name()), Text(options, "TopSlider/Background/Name"));
		Assert.Equal("1234", Text(options, "BottomSlider/Background/Money"));
		Assert.Equal(rank.ToString(), Text(options, "TopSlider/Background/RankNumber"));
		Assert.Equal((rank + 1).ToString(), Text(options, "TopSlider/Background/NextRankNumber"));
		Assert.Equal(rankName, Text(options, "TopSlider/Background/RankName"));
		Assert.Equal(inRank, options.transform.FindChild("TopSlider/Background/RankBar").localScale.x, 4);
		Assert.IsType<MenuChangeSlider>(options.Elements["TopSlider"]);
	}

	[Fact]
	public void FailedSharesOfTheSummaryGiveNoGoldAndReleaseItsInput()
	{
		// The battle's enemy is a friend invited by nick; the battle's map has the player's tank.
		PlayAgainstNewFriend();
		MakeBattlefield();
		Summary.ChangeShareState(ShareState.HIT);
		Summary summary = MakeTankMenu("Summary").AddComponent<Summary>();
		foreach (string name in new[] { "FacebookButton", "TwitterButton" })
		{
			MakeChild(summary.gameObject, name).AddComponent<ProcedurallyAnimatedButton>();
		}
		summary.MenuManager.RetrieveElements();
		int cash = CurrentPlayer.Cash;

		// Facebook has no session here: the post fails.
		summary.OnMenuEvent(summary.Elements["FacebookButton"], Click());
		Frames(5);
		Assert.Single(Engine.Log.FindAll(l => l.StartsWith("FB Status: False, errorCode: FACEBOOK_ERROR_POST_TO_WALL")));
		Assert.Null(SFSAPISocialRequestsAndResponses.onFacebookPostDelegate);

		// The Twitter login fails too; afterwards the summary takes a share again.
		summary.OnMenuEvent(summary.Elements["TwitterButton"], Click());
		Frames(5);
		Assert.Null(SFSAPISocialRequestsAndResponses.onTwitterLoginDelegate);
		summary.OnMenuEvent(summary.Elements["FacebookButton"], Click());
		Frames(5);
		Assert.Equal(2, Engine.Log.FindAll(l => l.StartsWith("FB Status: False")).Count);
		Assert.Equal(cash, CurrentPlayer.Cash);
		Assert.Equal(0, GameManager.DataToSynchronize.CashToSynchronize);
	}

	[Fact]
	public void EveryFinalScreenShowsAnAdAndEveryThirdOneAnother()
	{
		SetOffline(true);
		List<int> ads = new List<int>();
		AdsManager.Instance.OnAdHide += network => ads.Add(network);
		GameObject menu = MakeTankMenu("FinalScreen");
		menu.AddComponent<FinalScreen>();
		// Registered as TouchMenuManager.Register does (its Initialize needs the banner).
		MainMenuManager.Instance.Menus["FinalScreen"] = menu.GetComponent<TouchMenuManager>();

		for (int round = 1; round <= 3; round++)
		{
			try
			{
				MainMenuManager.Instance.AddActiveMenu("FinalScreen");
			}
			catch (NullReferenceException)
			{
				// The layout after the ads needs the battle's GameGui and camera, not made here.
			}
			MainMenuManager.Instance.CloseMenu("FinalScreen");
			Assert.Equal(round, AdsCounter.FinalScreenCounter);
		}

		Assert.Equal(4, ads.Count);
	}

	[Fact]
	public void AboutButtonOfTheOptionsOpensTheCreditsWhichScrollUntilOk()
	{
		OptionsMenuEvent options = MakeTankMenu("OptionsMenu").AddComponent<OptionsMenuEvent>();
		MakeChild(options.gameObject, "AboutButton").AddComponent<ProcedurallyAnimatedButton>();
		// The account fields every options event also passes through.
		MakeAccountFields(options.gameObject);
		options.MenuManager.RetrieveElements();
		Credits credits = MakeCredits();
		Engine.Frame();
		Vector3 size = credits.transform.localScale;

		MenuEvent up = new MenuEvent(MenuEventType.Special);
		up.SpecialValue = (int)SpecialValue.ButtonUp;
		options.OnMenuEvent(options.Elements["AboutButton"], up);

		Assert.Equal("Credits", MainMenuManager.Instance.TopMenuName);
		Assert.True(Loading.Instance.IsEnabled);
		Assert.IsType<RenderTexture>(credits.RenderPlane.renderer.material.mainTexture);
		Frames(45);
		Assert.False(Loading.Instance.IsEnabled);
		Assert.Same(credits.transform, credits.Background.transform.parent);
		Assert.Equal(size, credits.transform.localScale);
		float position = Position(credits);
		Frames(10);
		Assert.True(Position(credits) < position);

		// OK closes the credits; the window shrinks and is put back for the next time.
		credits.OnMenuEvent(credits.Elements["ButtonOK"], Click());
		Assert.False(MainMenuManager.Instance.Menus["Credits"].IsActive);
		Frames(45);
		Assert.False(Loading.Instance.IsEnabled);
		Assert.Equal(size, credits.transform.localScale);
		position = Position(credits);
		Frames(5);
		Assert.Equal(position, Position(credits));
	}

	[Fact]
	public void KeysAAndBOfTheDeveloperScreenMoveTheCurrentTank()
	{
		Map map = MakeBattlefield();
		map.CurrentTank = map.EnemyTank;
		GameObject prefab = Engine.CreatePrefab("ObnerixGarbageTest");
		prefab.AddComponent<ObnerixGarbageTest>().objects = new GameObject[0];
		UnityEngine.Object.Instantiate(prefab);

		Input.SimulatedKeysUp.Add(KeyCode.A);
		Engine.Frame();
		Input.SimulatedKeysUp.Clear();
		Assert.Equal(Mathf.PI / 2f, map.EnemyTank.Position, 4);
		Input.SimulatedKeysUp.Add(KeyCode.B);
		Engine.Frame();
		Input.SimulatedKeysUp.Clear();
		Assert.Equal(1.5f * Mathf.PI, map.EnemyTank.Position, 4);
		Assert.Equal(0.5f, map.PlayerTank.Position, 4);
	}

	#region Helpers

	/// <summary>
	/// The slider prefab as TankMenu and MenuChangeSlider read it: the slider with its arrow and
	/// background; on the background the texts named, the avatar, the rank bar and the name's
	/// bounds (top) or the more-games button (bottom).
	/// </summary>
	private static void MakeSliderPrefab(string name, params string[] texts)
	{
		GameObject prefab = Engine.CreatePrefab(name);
		MenuChangeSlider slider = prefab.AddComponent<MenuChangeSlider>();
		slider.Arrow = MakeChild(prefab, "Arrow");
		slider.Background = MakeChild(prefab, "Background");
		foreach (string text in texts)
		{
			MakeChild(slider.Background, text).AddComponent<tk2dTextMesh>();
		}
		if (name == "TopSlider")
		{
			MakeChild(slider.Background, "Avatar");
			MakeChild(slider.Background, "RankBar");
			MakeChild(slider.Background, "NameBouds").AddComponent<MenuElement>().TouchBoxWidth = 100f;
		}
		else
		{
			MakeChild(slider.Background, "MoreGamesButton").AddComponent<ProcedurallyAnimatedButton>();
		}
		Engine.Assets["Low/Prefabs/Menus/" + name] = prefab;
	}

	/// <summary>
	/// The credits window: its render plane, the content to render under a root, the scroll
	/// detector, the OK button and the background.
	/// </summary>
	private static Credits MakeCredits()
	{
		GameObject menu = MakeTankMenu("Credits");
		Credits credits = menu.AddComponent<Credits>();
		credits.RenderPlane = MakeChild(menu, "RenderPlane");
		credits.ObjectsToRenderRoot = MakeChild(menu, "Root").AddComponent<MenuElement>();
		credits.ObjectsToRender = new GameObject[4];
		for (int i = 0; i < credits.ObjectsToRender.Length; i++)
		{
			credits.ObjectsToRender[i] = MakeChild(credits.ObjectsToRenderRoot.gameObject, "Text" + i);
			credits.ObjectsToRender[i].layer = LayerMask.NameToLayer("Credits");
		}
		credits.ScrollDetector = MakeChild(menu, "Scroll").AddComponent<SimpleScrollDetector>();
		MakeChild(menu, "ButtonOK").AddComponent<ProcedurallyAnimatedButton>();
		credits.Background = menu.transform.FindChild("Background").gameObject;
		return credits;
	}

	private static float Position(Credits credits)
	{
		return (float)typeof(Credits).GetField("position", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(credits);
	}

	private static string Text(TankMenu menu, string path)
	{
		return menu.transform.FindChild(path).GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>
	/// A menu object with its manager and background, as the menu prefabs hold them.
	/// </summary>
	private static GameObject MakeTankMenu(string name)
	{
		GameObject menu = MakeMenu(name);
		MakeChild(menu, "Background");
		return menu;
	}

	#endregion
}
