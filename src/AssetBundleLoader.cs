/*
 * Drives the startup scene: on first launch it picks the UI language from the system language,
 * then instantiates the high-quality bundle prefab and shows a localized loading screen with the
 * splash hidden. With low asset quality Awake requests the "main" scene at once. Update loads the
 * bundle on its seventh call, records a failed load in ShouldShowErrorWindow, and then loads
 * "main".
 */
using UnityEngine;

public class AssetBundleLoader : MonoBehaviour {
    /// <summary>
    /// Static, so the value set by Update stays readable after the scene change.
    /// </summary>
    public static bool ShouldShowErrorWindow = false;

    public void Awake() {
        // Runs first so that a language detected on first launch already applies to the Text
        // lookups below.
        SetLanguage ();

        // Instantiated for both quality settings; Update later asks this LocalAssetBundle to load.
        bundle = (Instantiate (Resources.Load ("AssetBundleHigh") as GameObject) as GameObject).GetComponent<LocalAssetBundle>();

        if (AssetQualityManager.Instance.Quality == AssetQuality.High) {
            Debug.Log ("AssetQualityManager::LoadHigh()");
            SetLoadingScreen (LanguageManager.Instance.Text [410]);
            HideSplash();
        } else {
            Debug.Log ("AssetQualityManager::LoadLow()");
            HideSplash ();
            SetLoadingScreen (LanguageManager.Instance.Text [415]);
            Application.LoadLevel("main");
        }
    }

    /// <summary>
    /// Counts Update calls; the equality test fires the load once, since later calls pass 7 and
    /// never match again.
    /// </summary>
    int updateCounter = 0;

    LocalAssetBundle bundle;

    public void Update() {
        updateCounter++;
        if(updateCounter == 7) {
            // Inverted: a successful LoadBundle leaves the flag false.
            ShouldShowErrorWindow = !bundle.LoadBundle();
            Application.LoadLevel ("main");
        }
    }

    private void SetLoadingScreen(string loadingText) {
        SetLoadingBackground ();
        SetLoadingFrame (loadingText);
    }

    /// <summary>
    /// Scales the gradient to the full camera view and centers it, fits tanks and clouds to full
    /// width and the title to 75% width, then anchors tanks to the bottom and clouds and title to
    /// the top.
    /// </summary>
    private void SetLoadingBackground() {
        GameObject preinitScreen = GameObject.Find ("PreinitScreen");

        GameObject background = preinitScreen.transform.Find ("Background").gameObject;
        GameObject clouds = background.transform.Find ("Clouds").gameObject;
        GameObject tanks = background.transform.Find ("Tanks").gameObject;
        GameObject title = background.transform.Find ("Title").gameObject;
        GameObject gradient = background.transform.Find ("Gradient").gameObject;

        gradient.transform.localScale = PositionHelper.GetSize (Camera.main);
        PositionHelper.AdjustElement (gradient, PositionHelper.Center, Camera.main, PositionHelper.Center, new Axis[]{ Axis.X, Axis.Y });

        PositionHelper.AdjustSizePerserveAspect (tanks, Camera.main, Axis.X, 1f, new Axis[]{ Axis.X, Axis.Y });
        PositionHelper.AdjustElement (tanks, PositionHelper.Bottom, Camera.main, PositionHelper.Bottom, new Axis[]{ Axis.X, Axis.Y });

        PositionHelper.AdjustSizePerserveAspect (clouds, Camera.main, Axis.X, 1f, new Axis[]{ Axis.X, Axis.Y });
        PositionHelper.AdjustElement (clouds, new Vector3 (0.5f, 1.3f, 0f), Camera.main, PositionHelper.Top, new Axis[]{ Axis.X, Axis.Y });

        PositionHelper.AdjustSizePerserveAspect (title, Camera.main, Axis.X, 0.75f, new Axis[]{ Axis.X, Axis.Y });
        PositionHelper.AdjustElement (title, new Vector3 (0.5f, 1.7f, 0f), Camera.main, PositionHelper.Top, new Axis[]{ Axis.X, Axis.Y });
    }

    private void SetLoadingFrame(string loadingText) {
        GameObject preinitScreen = GameObject.Find ("PreinitScreen");

        GameObject frame = preinitScreen.transform.Find ("Frame").gameObject;
        tk2dTextMesh label = frame.transform.FindChild ("Text").GetComponent<tk2dTextMesh>();

        // Here the camera object is the element being moved, centered on the frame, before the
        // frame itself is sized.
        PositionHelper.AdjustElement (Camera.main.gameObject, PositionHelper.Center, frame, PositionHelper.Center, new Axis[]{ Axis.X, Axis.Y });
        Vector3 size = PositionHelper.AdjustSizePerserveAspect (frame, Camera.main, Axis.X, 0.8f, new Axis[]{ Axis.X, Axis.Y });
        PositionHelper.AdjustElement (frame, PositionHelper.Top, Camera.main, new Vector3 (0.5f, 0.7f, 0f), new Axis[]{ Axis.Y });

        label.text = loadingText;
        // Commit rebuilds the tk2d mesh with the new text before WrapLines works on it.
        label.Commit ();

        // Wraps the label to 65% of the camera view width.
        TextHelper.WrapLines (label, PositionHelper.GetSize (Camera.main).x * 0.65f, 5, 0.25f);
    }

    private void SetLanguage() {
        // The key is set and saved immediately, so language detection runs only on the first
        // launch and later launches keep the stored language.
        int isFirstRun = PlayerPrefs.GetInt ("isFirstRun", 0);
        if (isFirstRun == 0) {
            PlayerPrefs.SetInt ("isFirstRun", 1);
            PlayerPrefs.Save ();
            LanguageDetection ();
        }
    }

    private void LanguageDetection() {
        Language language;
        // Portuguese maps to Brazilian, and any system language not listed falls back to English.
        switch (Application.systemLanguage) {
        case SystemLanguage.English:
            language = Language.English;
            break;
        case SystemLanguage.French:
            language = Language.Francis;
            break;
        case SystemLanguage.Spanish:
            language = Language.Spanish;
            break;
        case SystemLanguage.Polish:
            language = Language.Polish;
            break;
        case SystemLanguage.German:
            language = Language.German;
            break;
        case SystemLanguage.Italian:
            language = Language.Italian;
            break;
        case SystemLanguage.Portuguese:
            language = Language.Brazilian;
            break;
        case SystemLanguage.Turkish:
            language = Language.Turkish;
            break;
        case SystemLanguage.Russian:
            language = Language.Russian;
            break;
        default:
            language = Language.English;
            break;
        }

        // GameSettings stores the same choice as the enum's integer value.
        LanguageManager.Instance.CurrentLanguage = language;
        GameSettings.CurrentLanguage = (int)language;
    }

    private void ShowSplash() {
        GameObject splash = GameObject.Find ("Splash");
        splash.renderer.enabled = true;
        PositionHelper.AdjustSizePerserveAspect (splash, Camera.main, Axis.X, 1f, new Axis[]{ Axis.X, Axis.Y });
        PositionHelper.AdjustElement (splash, PositionHelper.Center, Camera.main, PositionHelper.Center, new Axis[]{ Axis.X, Axis.Y });
    }

    private void HideSplash() {
        GameObject splash = GameObject.Find ("Splash");
        splash.renderer.enabled = false;
    }
}
