using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial world's steps as its script plays them: the tutorial menu shows each step's text
/// and moves on when the player has done what the step asks.
/// </summary>
public class TutorialTests : GameScene
{
	private Map map;
	private TutorialMenu tutorial;

	[Fact]
	public void PinchingAndDrivingTheTankDryLeadFromTheScaleStepThroughTheDriveToTheShop()
	{
		TutorialWorld();
		// The tutorial's script as the world scene queues it, played from the step after the intro.
		WorldScene scene = new GameObject("WorldScene").AddComponent<WorldScene>();
		DataProvider script = (DataProvider)typeof(WorldScene).GetMethod("CreateFirstProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(scene, null);
		Assert.Equal(MoveType.TutorialBegin, script.GetMove().MoveId);
		TutorialMode.State = TutorialState.BFIT;
		new Simulator(script, new UserDataProvider()).StartSimulation();

		// Scale: the pinch text; a pinch that zooms in finishes the step. The sleeping sun's zzz
		// sway meanwhile, turning as unit rotations.
		Transform zzz = map.Environment.Sun.transform.FindChild("Mouth/Zzz1");
		float swayed = 0f;
		for (int frame = 0; frame < 90; frame++)
		{
			Engine.Frame();
			Quaternion rotation = zzz.localRotation;
			Assert.Equal(1f, rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w, 4);
			swayed = Mathf.Max(swayed, Mathf.Abs(rotation.z));
		}
		Assert.True(swayed > 0.1f);
		Assert.Equal(TutorialState.SCALE, TutorialMode.State);
		Assert.Equal(LanguageManager.Instance.Text[TutorialText.HELP_SCALE], HelpText());
		for (int spread = 1; spread <= 12 && TutorialMode.State == TutorialState.SCALE; spread++)
		{
			Touches(spread == 1 ? TouchPhase.Began : TouchPhase.Moved, 80f + 20f * spread);
		}
		Touches(TouchPhase.Ended, 320f);
		Release();

		// Drive right: the text and the signpost; the tank drives until its fuel is gone.
		Frames(240, () => TutorialMode.State == TutorialState.MOVE_RIGHT);
		Assert.Equal(TutorialState.MOVE_RIGHT, TutorialMode.State);
		Assert.Equal(LanguageManager.Instance.Text[TutorialText.HELP_DRIVE_RIGHT], HelpText());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(TutorialSignpost)));
		float start = map.PlayerTank.Position;
		map.PlayerTank.Fuel = 0.3f;
		Touch(TouchPhase.Began, 480f, 320f);
		for (int i = 0; i < 60 && TutorialMode.State == TutorialState.MOVE_RIGHT; i++)
		{
			Touch(TouchPhase.Moved, i % 2 == 0 ? 600f : 601f, 320f);
		}
		Assert.Equal(TutorialState.MOVE_RIGHT_END, TutorialMode.State);
		Assert.True(map.PlayerTank.Position < start);
		Touch(TouchPhase.Ended, 600f, 320f);
		Release();

		// The shop step follows once the camera is back on the tank.
		Frames(300, () => TutorialMode.State == TutorialState.SHOP_START);
		Assert.Equal(TutorialState.SHOP_START, TutorialMode.State);
		Assert.Equal(LanguageManager.Instance.Text[TutorialText.HELP_SHOP], HelpText());
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(TutorialSignpost)));
		Assert.Equal("", string.Join("\n", Engine.Log.FindAll(l => l.StartsWith("Exception"))));
	}

	#region Helpers

	/// <summary>
	/// The tutorial world: the loaded map with armed tanks, the menus, the game screen, the pad,
	/// the tutorial menu as its prefab holds it and the signpost prefab.
	/// </summary>
	private void TutorialWorld()
	{
		SetOffline(true);
		TutorialMode.ActivateTutorial();
		MakeClient();
		new GameObject("ServerTimer").AddComponent<ServerTimer>();
		CurrentPlayer.Initialize(null);
		map = MakeBattleScene();
		ArmTank(map.PlayerTank);
		ArmTank(map.EnemyTank);
		MakeMenuManagers();
		MakeGameGuiMenu();
		GameObject pad = new GameObject("VirtualPad");
		pad.AddComponent<tk2dSprite>();
		Joystick joystick = pad.AddComponent<Joystick>();
		joystick.Aim = Part(pad, "Aim", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		joystick.CenterCircle = Part(pad, "CenterCircle", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		tutorial = MakeTutorialMenu();
		Prefab("Prefabs/WorldObjects/TutorialSignpost").AddComponent<TutorialSignpost>();
		Engine.Frame();
		joystick.Initialize();
		GameCamera.Instance.SetCameraImmediately(Complex.Zero, map.PlayerTank.Position - GameCamera.Instance.GetUpAngle(), Balance.CurrentBalance.MaxCameraSize);
		Engine.Frame();
		Engine.Log.Clear();
	}

	private static TutorialMenu MakeTutorialMenu()
	{
		GameObject root = MakeMenu("TutorialMenu");
		TutorialMenu menu = root.AddComponent<TutorialMenu>();
		Part(root, "OkButton", typeof(tk2dSprite), typeof(ProcedurallyAnimatedButton));
		Part(root, "OkButton/OkIcon");
		menu.Help = Part(root, "Help", typeof(TutorialTextWindow)).GetComponent<TutorialTextWindow>();
		Part(root, "Help/Text", typeof(tk2dTextMesh));
		menu.Finger = Finger(root, "Finger");
		menu.Finger2 = Finger(root, "Finger2");
		menu.TGLogo = Part(root, "TGLogo", typeof(TutorialElement)).GetComponent<TutorialElement>();
		menu.TMLogo = Part(root, "TMLogo", typeof(TutorialElement)).GetComponent<TutorialElement>();
		menu.BFITLogo = Part(root, "BFITLogo", typeof(TutorialElement)).GetComponent<TutorialElement>();
		return menu;
	}

	private static TutorialFinger Finger(GameObject root, string name)
	{
		Part(root, name + "/Press", typeof(tk2dSprite));
		return Part(root, name, typeof(TutorialFinger)).GetComponent<TutorialFinger>();
	}

	private string HelpText()
	{
		return tutorial.Help.transform.FindChild("Text").GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>
	/// Two fingers, on either side of the screen's centre at the given distance, for one frame.
	/// </summary>
	private static void Touches(TouchPhase phase, float distance)
	{
		Input.SimulatedTouches.Clear();
		for (int finger = 1; finger <= 2; finger++)
		{
			Touch touch = new Touch();
			touch.fingerId = finger;
			touch.position = new Vector2(480f + (finger == 1 ? -distance : distance) / 2f, 320f);
			touch.phase = phase;
			Input.SimulatedTouches.Add(touch);
		}
		Engine.Frame();
	}


	#endregion
}
