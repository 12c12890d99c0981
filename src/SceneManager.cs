using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the game's scenes by name. Loading a scene unloads the current one (its BeforeUnload, its
/// menus closed, its objects destroyed, its AfterUnload), then instantiates the new scene's
/// ManagedElements, registers their menus, calls its BeforeLoad and AfterLoad and opens its
/// InitMenu. InitialScene is loaded at start.
/// </summary>
public class SceneManager : MonoBehaviour
{
	#region Fields

	public string InitialScene;

	private Scene currentScene;

	private List<GameObject> sceneObjects = new List<GameObject>();

	#endregion

	#region Properties

	public static SceneManager Instance { get; private set; }

	public string CurrentSceneName { get; private set; }

	#endregion

	#region MonoBehaviour members

	public void Awake()
	{
		Instance = this;
	}

	public void Start()
	{
		if (!string.IsNullOrEmpty(InitialScene) && currentScene == null)
		{
			LoadScene(InitialScene);
		}
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	#endregion

	#region Public methods

	public void LoadScene(string sceneName)
	{
		Scene next = FindScene(sceneName);
		if (next == null)
		{
			Debug.LogError("SceneManager: no scene " + sceneName);
			return;
		}

		UnloadCurrentScene();

		currentScene = next;
		CurrentSceneName = sceneName;

		List<TouchMenuManager> newMenus = new List<TouchMenuManager>();
		foreach (GameObject prefab in next.ManagedElements)
		{
			if (prefab == null)
			{
				continue;
			}
			GameObject instance = Instantiate(prefab) as GameObject;
			sceneObjects.Add(instance);
			newMenus.AddRange(Prepare(instance, prefab.name));
		}
		// All the scene's menus are registered before any is initialized, since menus look each
		// other up.
		foreach (TouchMenuManager menu in newMenus)
		{
			menu.Register();
		}

		next.BeforeLoad();
		next.AfterLoad();

		if (!string.IsNullOrEmpty(next.InitMenu) && MainMenuManager.Instance != null)
		{
			MainMenuManager.Instance.SetActiveMenu(next.InitMenu);
		}
	}

	/// <summary>
	/// Loads the scene on the next frame; onLoaded gets the old and the new scene.
	/// </summary>
	public void LoadSceneAsync(string sceneName, SceneLoadingDelegate onLoaded)
	{
		StartCoroutine(DoLoadSceneAsync(sceneName, onLoaded));
	}

	/// <summary>
	/// Destroys the scene's instance of the prefab and puts a new one in its place.
	/// </summary>
	public void ReplaceObject(GameObject prefab)
	{
		int index = sceneObjects.FindIndex(o => o != null && o.name == prefab.name);

		GameObject instance = Instantiate(prefab) as GameObject;
		if (index >= 0)
		{
			GameObject old = sceneObjects[index];
			// The old object loses its name at once, so finding the new one by name works.
			old.name = old.name + "(Replaced)";
			Destroy(old);
			sceneObjects[index] = instance;
		}
		else
		{
			sceneObjects.Add(instance);
		}

		foreach (TouchMenuManager menu in Prepare(instance, prefab.name))
		{
			menu.Register();
		}
	}

	#endregion

	#region Private methods

	private IEnumerator DoLoadSceneAsync(string sceneName, SceneLoadingDelegate onLoaded)
	{
		yield return null;

		Scene oldScene = currentScene;
		LoadScene(sceneName);
		if (onLoaded != null)
		{
			onLoaded(oldScene, currentScene);
		}
	}

	private void UnloadCurrentScene()
	{
		if (currentScene == null)
		{
			return;
		}

		currentScene.BeforeUnload();

		if (MainMenuManager.Instance != null)
		{
			MainMenuManager.Instance.ClearActiveMenus();
		}

		foreach (GameObject sceneObject in sceneObjects)
		{
			if (sceneObject != null)
			{
				foreach (TouchMenuManager menu in sceneObject.GetComponentsInChildren<TouchMenuManager>(true))
				{
					if (MainMenuManager.Instance != null)
					{
						MainMenuManager.Instance.Unregister(menu);
					}
				}
				Destroy(sceneObject);
			}
		}
		sceneObjects.Clear();

		currentScene.AfterUnload();
	}

	/// <summary>
	/// Names the instance after its prefab and returns the menus in it.
	/// </summary>
	private static TouchMenuManager[] Prepare(GameObject instance, string prefabName)
	{
		instance.name = prefabName;
		return instance.GetComponentsInChildren<TouchMenuManager>(true);
	}

	private static Scene FindScene(string sceneName)
	{
		GameObject sceneObject = GameObject.Find(sceneName);
		return sceneObject != null ? sceneObject.GetComponent<Scene>() : null;
	}

	#endregion
}
