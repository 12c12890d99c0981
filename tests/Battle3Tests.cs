using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's controls in the battle as the program joins them: touches turned by UserInput into
/// drives, aims and shots, and the weapon panel (GameGuiWeapons2) choosing, arming and charging
/// weapons. The game screen, the virtual pad and the tank's parts are prefabs, so they are made
/// here as the prefabs hold them (the parts the code finds by name, the inspector fields set), on
/// the battle scene of GameScene.MakeBattleScene.
/// </summary>
public class Battle3Tests : GameScene
{
	private Map map;
	private GameGui gui;
	private readonly List<Move> moves = new List<Move>();

	[Fact]
	public void DragBesideTheTankDrivesItThenTheArmedWeaponIsAimedAndFiredOnRelease()
	{
		Battle();
		Tank tank = map.PlayerTank;
		float start = tank.Position;
		float fuel = tank.Fuel;

		// Moving mode: a finger pulled to the right of where it landed drives the tank clockwise.
		Touch(TouchPhase.Began, 480f, 200f);
		Touch(TouchPhase.Moved, 600f, 200f);
		Frames(30);
		Assert.Equal(UserInput.InputMode.Drive, UserInput.Instance.GetInputMode());
		Assert.InRange(tank.Position, start - 1f, start - 0.05f);
		Assert.True(tank.Fuel < fuel);
		Touch(TouchPhase.Ended, 600f, 200f);
		Release();
		float stopped = tank.Position;
		Frames(10);
		Assert.Equal(stopped, tank.Position);
		Assert.Empty(moves);

		// A finger back at the pad's centre before the drive delay passes leaves the tank standing.
		Touch(TouchPhase.Began, 480f, 200f);
		Touch(TouchPhase.Moved, 600f, 200f);
		Touch(TouchPhase.Moved, 480f, 200f);
		Frames(30);
		Assert.Equal(stopped, tank.Position);
		Touch(TouchPhase.Ended, 480f, 200f);
		Release();

		// The mode window arms the chosen weapon; a drag then sets angle and power, release fires.
		gui.OnMenuEvent(gui.Elements["ModeWindow"], Click());
		Assert.Equal(GameGui.Mode.Aiming, gui.CurrentMode);
		Touch(TouchPhase.Began, 480f, 320f);
		Touch(TouchPhase.Moved, 400f, 260f);
		Frames(2);
		Assert.True(tank.IsAimActive());
		Touch(TouchPhase.Ended, 400f, 260f);
		Release();
		Frames(60);

		Shot shot = Assert.IsType<Shot>(moves[0]);
		Assert.Equal(MoveType.BaseShot, shot.MoveId);
		Assert.Equal(Balance.CurrentBalance.MaxShotPower * 100f / (0.5f * 0.315f * Screen.width), shot.Power, 2);
		Assert.InRange(shot.Angle, Balance.CurrentBalance.MinTargetAngle, Balance.CurrentBalance.MaxTargetAngle);
		Assert.False(Assert.IsType<ChangePlayer>(moves[1]).ChangeToPlayer);
		Assert.False(tank.IsAimActive());
	}

	[Fact]
	public void WeaponPanelChoosesFromTheCarouselChargesABlockedWeaponArmsItAndOpensItsInfo()
	{
		Battle();
		GameGuiWeapons2 weapons = gui.Weapons2;
		Balance.CurrentBalance.WeaponLoadUnitTime = 1000f;
		Balance.CurrentEconomicBalance.UnitTimeLoadPrice = 4;

		// The right arrow brings the sniper in: still charging, it shows its price and cannot be armed.
		gui.OnMenuEvent(gui.Elements["RightArrow"], Click());
		Frames(10);
		Assert.Equal("Sniper", weapons.WeaponChoose.ChoosenElement.name);
		Assert.Equal("4", weapons.PriceText.text);
		Assert.True(weapons.RechargeTimeText.renderer.enabled);
		gui.OnMenuEvent(gui.Elements["ModeWindow"], Click());
		Assert.Equal(GameGui.Mode.Moving, gui.CurrentMode);

		// Tap to fire pays the charge; once the server keeps the player record the weapon is armed.
		gui.OnMenuEvent(weapons.TapToFireButton, Click());
		Assert.True(CurrentPlayer.WeaponsTimer.CanWeaponBeUsed(MoveType.SniperShot));
		Assert.Equal(GameGui.Mode.Moving, gui.CurrentMode);
		SFSAPIExtensionResponses.onRequestResponse(RequestType.REQUEST_SYNCHRONIZE_PLAYER_INFO,
			SFSAPIExtensionResponses.ExtensionResponseErrorCode.NO_ERROR, new Sfs2X.Entities.Data.SFSObject());
		Assert.Equal(GameGui.Mode.Aiming, gui.CurrentMode);
		Assert.Equal(MoveType.SniperShot, map.PlayerTank.GetBulletType());
		Assert.False(weapons.WeaponChoose.AllowSwipe);
		Assert.True(weapons.ArmedText.renderer.enabled);

		// Shown, the panel opens its info plane on the info button, and input comes back after.
		weapons.Show();
		Frames(20);
		gui.OnMenuEvent(weapons.TapToCloseButton, Click());
		Assert.False(InputManager.Instance.LayerEnabled[InputLayer.Menu]);
		Frames(30);
		Assert.True(weapons.InfoPlane.transform.localScale.y > 0f);
		Assert.True(InputManager.Instance.LayerEnabled[InputLayer.Menu]);

		// Disarmed, a tap on the usable sniper while the carousel still turns pays no second charge.
		gui.OnMenuEvent(gui.Elements["ModeWindow"], Click());
		int cash = CurrentPlayer.Cash;
		gui.OnMenuEvent(gui.Elements["RightArrow"], Click());
		gui.OnMenuEvent(gui.Elements["ChangeWeaponButon"], Click());
		Frames(10);
		Assert.Equal(cash, CurrentPlayer.Cash);
		Assert.Equal(GameGui.Mode.Moving, gui.CurrentMode);
	}

	[Fact]
	public void TutorialKeepsAimingOffUntilItsShotStepAndAShortPullFiresNothing()
	{
		Battle();
		gui.CurrentMode = GameGui.Mode.Aiming;

		// A pull under a quarter of full power draws no line and fires nothing.
		Touch(TouchPhase.Began, 480f, 320f);
		Touch(TouchPhase.Moved, 450f, 320f);
		Assert.Equal(UserInput.InputMode.Target, UserInput.Instance.GetInputMode());
		Assert.False(map.PlayerTank.IsAimActive());
		Touch(TouchPhase.Ended, 450f, 320f);
		Release();
		Frames(30);
		Assert.Empty(moves);

		// In a tutorial step that teaches driving a touch starts no aim at all.
		TutorialMode.ActivateTutorial();
		TutorialMode.State = TutorialState.MOVE_LEFT;
		Touch(TouchPhase.Began, 480f, 320f);
		Touch(TouchPhase.Moved, 400f, 260f);
		Assert.Equal(UserInput.InputMode.None, UserInput.Instance.GetInputMode());
		Assert.False(map.PlayerTank.IsAimActive());
	}

	[Fact]
	public void ASecondChatShownOverTheFirstIsHiddenByOneTapAndReportsHiddenOnce()
	{
		Battle();
		int hidden = 0;
		gui.Texts.ShowChat(false, "Hi", () => hidden++);
		Frames(30);
		gui.Texts.ShowChat(false, "Again", () => hidden++);
		Frames(30);

		// One tap hides it and reports once; a later tap reports nothing more.
		Touch(TouchPhase.Began, 480f, 320f);
		Touch(TouchPhase.Ended, 480f, 320f);
		Release();
		Frames(30);
		Assert.Equal(1, hidden);
		Touch(TouchPhase.Began, 480f, 320f);
		Touch(TouchPhase.Ended, 480f, 320f);
		Release();
		Frames(30);
		Assert.Equal(1, hidden);
	}

	#region Helpers

	/// <summary>
	/// The player's turn offline: the field with armed tanks, the game screen, the pad and a
	/// provider that keeps the moves the player makes.
	/// </summary>
	private void Battle()
	{
		SetOffline(true);
		MakeClient();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		CurrentPlayer.Initialize(null);
		map = MakeBattleScene();
		ArmTank(map.PlayerTank);
		ArmTank(map.EnemyTank);
		Engine.Log.Clear();
		GameManager.InitializeGameWithEnemy(TankPlayer.CreateRandom());

		MakeMenuManagers();
		gui = MakeGameGui();
		GameObject pad = new GameObject("VirtualPad");
		pad.AddComponent<tk2dSprite>();
		Joystick joystick = pad.AddComponent<Joystick>();
		joystick.Aim = Part(pad, "Aim", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		joystick.CenterCircle = Part(pad, "CenterCircle", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		Engine.Frame();
		joystick.Initialize();
		UserDataProvider player = new UserDataProvider();
		player.OnMoveHandler += () => moves.Add(player.GetMove());
		UserInput.Instance.IsEnabled = true;
		Engine.Frame();
		Assert.Equal("", string.Join("\n", Engine.Log.FindAll(l => l.StartsWith("Exception"))));
	}

	/// <summary>
	/// The game screen as its prefab holds it, with the slider and tank-bar prefabs it loads.
	/// </summary>
	private static GameGui MakeGameGui()
	{
		MakeGameGuiPrefabs();
		GameObject root = new GameObject("GameGui");
		root.SetActive(false);
		root.AddComponent<TouchMenuManager>();
		foreach (string element in new[] { "RefuelButton", "MoreGamesButton", "NameBouds", "ChangeWeaponButon" })
		{
			Part(root, element, typeof(MenuElement));
		}
		Part(root, "Finger/Press");
		Part(root, "Finger", typeof(TutorialFinger));
		GameGuiWindows windows = root.AddComponent<GameGuiWindows>();
		windows.ModeWindow = Part(root, "ModeWindow", typeof(tk2dSprite), typeof(MenuElement)).GetComponent<tk2dSprite>();
		windows.ModeText = Part(root, "ModeWindow/Text", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
		GameGuiText texts = root.AddComponent<GameGuiText>();
		texts.ChatBackground = Part(root, "Chat", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		texts.ChatText = Part(root, "Chat/Text", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();

		// The weapon panel: every part under its field's name, the carousel with its icons.
		GameGuiWeapons2 weapons = root.AddComponent<GameGuiWeapons2>();
		foreach (FieldInfo field in typeof(GameGuiWeapons2).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = field.FieldType;
			if (type == typeof(GameObject))
			{
				GameObject part = Part(root, "Weapons2/" + field.Name, typeof(tk2dSprite));
				if (field.Name.EndsWith("Arrow"))
				{
					part.AddComponent<MenuElement>();
				}
				field.SetValue(weapons, part);
			}
			else if (type == typeof(tk2dSprite) || type == typeof(tk2dTextMesh) || type == typeof(ProcedurallyAnimatedButton))
			{
				GameObject part = type == typeof(ProcedurallyAnimatedButton)
					? Part(root, "Weapons2/" + field.Name, typeof(tk2dSprite), type)
					: Part(root, "Weapons2/" + field.Name, type);
				field.SetValue(weapons, part.GetComponent(type));
			}
		}
		SwipeChoose2 choose = Part(root, "Weapons2/Choose", typeof(SwipeChoose2)).GetComponent<SwipeChoose2>();
		choose.RenderPlane = Part(root, "Weapons2/Choose/RenderPlane");
		choose.RenderRectangle = Part(root, "Weapons2/Choose/RenderRectangle", typeof(MenuElement)).GetComponent<MenuElement>();
		List<GameObject> icons = new List<GameObject>();
		foreach (string icon in new[] { "Basic", "Sniper", "MegaShot" })
		{
			icons.Add(Part(root, "Weapons2/Choose/" + icon));
		}
		choose.ObjectList = icons.ToArray();
		weapons.WeaponChoose = choose;

		GameGui gui = root.AddComponent<GameGui>();
		gui.Refuel = Part(root, "Refuel", typeof(Refuel)).GetComponent<Refuel>();
		root.SetActive(true);
		return gui;
	}


	#endregion
}
