/*
 * Builds the objects that later scenes share when this component wakes. It applies the saved
 * language, instantiates the menu background under the background camera and instantiates the
 * loading, options, shop, dialog and credits prefabs. It also creates one more manager object from
 * a Resources path and gathers three dialogs into MainMenuManager. Start then applies the saved
 * sound and music switches and starts the day ambient track.
 */
using UnityEngine;

public class SharedGameObjects : MonoBehaviour
{
    private GameObject background;
    private string[] objectsToCreate = new string[]
        {
            "Prefabs/Loading",
            "Prefabs/Menus/OptionsMenu",
            "Prefabs/Menus/Shop",
            "Prefabs/Menu/MenuChangePlane",
            "Prefabs/Menus/DialogWindow",
            "Prefabs/Menus/DialogSurrendered",
            "Prefabs/Menus/TimeoutDialog",
            "Prefabs/Menus/Credits"
        };

    public SharedGameObjects()
    {
    }

    public void Awake()
    {
        LanguageManager.Instance.CurrentLanguage = (Language)GameSettings.CurrentLanguage;

        // The order matters: RegisterDialogs finds the dialogs by name, so it must run after
        // CreateSharedObjects. MenuBackground.Instance.FitToResolution is called last, after the
        // background has been instantiated.
        this.CreateBackground();
        this.FitBackgroundToResolution();
        this.CreateSharedObjects();
        this.CreatePlayHavenManager();
        this.RegisterDialogs();

        MenuBackground.Instance.FitToResolution();
    }

    public void Start()
    {
        SoundManager.Instance.SoundEnabled = GameSettings.SoundFXEnabled;
        SoundManager.Instance.MusicEnabled = GameSettings.AmbientSoundEnabled;

        SoundManager.Instance.PlayMusic("AmbientDay");
    }

    private void CreateSharedObjects()
    {
        foreach (string prefabPath in this.objectsToCreate) 
        {
            GameObject prefab = AssetQualityManager.Instance.Load<GameObject>(prefabPath);
            // A path whose prefab does not load is skipped without error.
            if (prefab == null)
            {
                continue;
            }

            GameObject sharedObject = Instantiate(prefab) as GameObject;
            // Unity names instances with a "(Clone)" suffix; restoring the prefab name lets
            // RegisterDialogs find them with GameObject.Find.
            sharedObject.name = prefab.name;
        }
    }

    private void RegisterDialogs()
    {
        MainMenuManager.Instance.dialogs = new DialogWindow[]
            {
                GameObject.Find("DialogWindow").GetComponent<DialogWindow>(),
                GameObject.Find("DialogSurrendered").GetComponent<DialogWindow>(),
                GameObject.Find("TimeoutDialog").GetComponent<DialogWindow>()
            };

        // Each dialog is reparented under the TequilaManagers object and placed at its local
        // origin.
        var tequilaManager = GameObject.Find("TequilaManagers").gameObject;
        foreach(var dialog in MainMenuManager.Instance.dialogs)
        {
            dialog.transform.parent = tequilaManager.transform;
            dialog.transform.localPosition = Vector3.zero;   
        }
    }

    private void CreateBackground()
    {
        GameObject backgroundPrefabs = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/LoginMenuBackground");
        background = Instantiate(backgroundPrefabs) as GameObject;
        background.name = backgroundPrefabs.name;

        Camera backgroundCamera = GameObject.Find("BackgroundCamera").camera;

        background.transform.parent = backgroundCamera.transform;
        // A prefab cannot hold the scene's camera: the background is fitted to the one found here.
        background.GetComponent<MenuBackground>().BackgroundCamera = backgroundCamera;
        // A local z of 5 places the background five units along the camera's forward axis.
        background.transform.localPosition = new Vector3(0.0f, 0.0f, 5.0f);
    }

    private void FitBackgroundToResolution()
    {
    }

    private void CreatePlayHavenManager()
    {
        string playHavenPrefab = this.GetPlayHavenPrefabPath();
        GameObject playHavenManager = Instantiate(Resources.Load(playHavenPrefab) as GameObject) as GameObject;
        playHavenManager.name = "PlayHavenManager";
    }

    private string GetPlayHavenPrefabPath()
    {
        return "Prefabs/PlayHeavenAndroidFree";
    }
}
