// The game's two levels as the engine would load them: the first (preinit) level and "main". Each
// object is a plain GameObject with the game's own components, named as the code finds it
// (GameObject.Find, transform.Find, Camera.main) or holding what it reaches through Instance.
using UnityEngine;

internal static class Levels
{
	public static void Build(string level)
	{
		System.Console.WriteLine("Start: building level '" + level + "'");
		switch (level)
		{
			case "": BuildPreinit(); break;
			case "main": BuildMain(); break;
			default: System.Console.WriteLine("Start: the engine has no level '" + level + "'"); break;
		}
	}

	/// <summary>
	/// The loading screen: AssetBundleLoader detects the language on a first run, makes the HD bundle
	/// object and opens "main" (at once at Low quality, after seven frames at High).
	/// </summary>
	private static void BuildPreinit()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		new GameObject("Splash").AddComponent<MeshRenderer>();

		GameObject screen = new GameObject("PreinitScreen");
		GameObject background = Child(screen, "Background");
		foreach (string name in new[] { "Gradient", "Tanks", "Clouds", "Title" })
		{
			Child(background, name).AddComponent<MeshRenderer>();
		}
		Child(Child(screen, "Frame"), "Text").AddComponent<tk2dTextMesh>();

		new GameObject("AssetQualityManager").AddComponent<AssetQualityManager>().HighAssetsAssetBundleName = LocalAssetBundle.BundleName;

		// The HD bundle's holder the loader instantiates by name; its file (the expansion download) is
		// absent, so its own fallback to standard quality runs.
		GameObject bundle = Engine.CreatePrefab(LocalAssetBundle.BundleName);
		bundle.AddComponent<LocalAssetBundle>().IsCompressed = true;
		Engine.Assets[LocalAssetBundle.BundleName] = bundle;

		new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
	}

	/// <summary>
	/// The game itself: the managers, the menu and background cameras, and the three scene objects
	/// SceneManager switches between (their menus are prefabs and stay absent).
	/// </summary>
	private static void BuildMain()
	{
		// The singletons that make themselves, made by the game's own Instance getters (LoginManager
		// listens to the server's replies from then on).
		object[] singletons = { LanguageManager.Instance, Scheduler.Instance, TransformManager.Instance, SoundManager.Instance,
			InputManager.Instance, TouchManager.Instance, LoginManager.Instance };
		// The game's log file: TankRemote keeps every logged line under its header.
		new TankRemote();

		GameObject menuCamera = new GameObject("MenuCamera");
		menuCamera.AddComponent<Camera>();
		menuCamera.AddComponent<MainMenuManager>();
		menuCamera.AddComponent<TankMenuTransition>();

		GameObject backgroundCamera = new GameObject("BackgroundCamera");
		backgroundCamera.AddComponent<Camera>();
		BuildMenuBackground(backgroundCamera.camera);

		GameObject server = new GameObject("SFSAPI");
		server.AddComponent<SFSAPICoreInternal>();
		server.AddComponent<SFSAPIRequestQueue>();
		server.AddComponent<ServerTimer>();

		GameObject managers = new GameObject("TequilaManagers");
		managers.AddComponent<Loading>();
		managers.AddComponent<ConnectionLostInformation>();
		managers.AddComponent<SceneManager>().InitialScene = "LoginScene";
		managers.AddComponent<OfflineMode>();
		managers.AddComponent<SharedGameObjects>();
		managers.AddComponent<AutoLogin>();

		new GameObject("LoginScene").AddComponent<LoginScene>().InitMenu = "WelcomeMenu";
		new GameObject("MenuScene").AddComponent<MenuScene>().InitMenu = "Lobby";
		new GameObject("WorldScene").AddComponent<WorldScene>().InitMenu = "GameGui";
	}

	/// <summary>
	/// The menu backdrop under the background camera; its parts are set before it wakes.
	/// </summary>
	private static void BuildMenuBackground(Camera camera)
	{
		GameObject holder = new GameObject("LoginMenuBackground");
		holder.SetActive(false);
		holder.transform.parent = camera.transform;
		MenuBackground background = holder.AddComponent<MenuBackground>();
		background.Gradient = Child(holder, "Gradient");
		background.Gradient.AddComponent<GradientPlane>();
		background.Tanks = Child(holder, "Tanks");
		background.Clouds = Child(holder, "Clouds");
		background.Title = Child(holder, "Title");
		background.RenderedBackground = Child(holder, "RenderedBackground");
		foreach (GameObject part in new[] { background.Tanks, background.Clouds, background.Title, background.RenderedBackground })
		{
			part.AddComponent<MeshRenderer>();
		}
		// The rendered background shows a texture (a battle screenshot) through its material.
		background.RenderedBackground.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		background.BackgroundCamera = camera;
		holder.SetActive(true);
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
