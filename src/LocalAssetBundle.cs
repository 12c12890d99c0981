/*
 * Holds one Unity AssetBundle that registers itself in a static registry under BundleName plus
 * BundleVersion and stays alive across scenes. An uncompressed bundle is read straight from
 * streaming assets. A compressed one is first extracted from the Android OBB expansion file into
 * persistent data. A PlayerPrefs flag records whether the last extraction finished, and while it
 * is unset the extracted file is deleted so it gets extracted again. Files from older bundle
 * versions are deleted before loading. If extraction fails, the instance deletes its file,
 * unregisters itself and downgrades AssetQualityManager to low quality.
 */
using System;
using System.Collections.Generic;
using System.IO;


using ICSharpCode.SharpZipLib.Zip;


using UnityEngine;

using Encoding = System.Text.Encoding;

public class LocalAssetBundle : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Compared with the string that Environment.getExternalStorageState returns.
    /// </summary>
    private const string EnvironmentMediaMonted = "mounted";
    private const string obbPath = "Android/obb";

    #endregion Constants

    #region Static variables

    /// <summary>
    /// Keyed by bundleFullName, and written by Register and Unregister.
    /// </summary>
    private static Dictionary<string, LocalAssetBundle> allAssetsBundle = new Dictionary<string, LocalAssetBundle>();
    private static ImmutableDictionary<string, LocalAssetBundle> _allAssetBundleImmutable = null;
    /// <summary>
    /// Zero means the package data has not been read yet, and PopulateOBBData fills this field and
    /// obbPackage.
    /// </summary>
    private static int obbVersion = 0;
    private static string obbPackage;
    /// <summary>
    /// PlayerPrefs key that is set to 1 after a successful unzip and to 0 before an unzip or after
    /// a failed one.
    /// </summary>
    private static string unzipFullSuccess = "unzip_full_success";

    #endregion Static variables

    #region Properties

    public static string BundleName = "AssetBundleHigh";
    public static int BundleVersion = 2;

    /// <summary>
    /// Built from allAssetsBundle on first access and cached, and it is never rebuilt afterwards.
    /// </summary>
    public static ImmutableDictionary<string, LocalAssetBundle> Bundles
    {
        get
        {
            if (_allAssetBundleImmutable == null)
            {
                _allAssetBundleImmutable = new ImmutableDictionary<string, LocalAssetBundle>(allAssetsBundle);
            }
            return _allAssetBundleImmutable;
        }
    }

    public bool IsLoaded { get; private set; }

    #endregion Properties

    #region Variables
    private string bundleFullName = string.Empty;
    private AssetBundle bundle;
    #endregion Variables

    #region Public fields

    public bool EncryptFullPaths;
    public bool IsCompressed;
    public bool LoadOnAwake = true;

    #endregion Public fields

    #region Unity functions

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // This is both the registry key and the file base name, for example "AssetBundleHigh" + 2
        // becomes "AssetBundleHigh2".
        bundleFullName = BundleName + BundleVersion;
        IsLoaded = false;
        Register();
        if (LoadOnAwake)
        {
            LoadBundle();
        }
    }

    public void OnDestroy()
    {
        UnloadBundle();
        Unregister();
    }

    #endregion Unity functions

    #region Public functions

    public bool LoadBundle()
    {
        if (IsLoaded)
        {
            return true;
        }

        return DoLoadBundle();
    }

    /// <summary>
    /// Loads the bundle on demand and returns null if that fails. The name is either passed through
    /// FileHelper.EncryptPath or reduced to its file name, for example "Textures/Ui/logo" becomes
    /// "logo".
    /// </summary>
    public T Load<T>(string name) where T : UnityEngine.Object
    {
        if (!LoadBundle() || bundle == null)
        {
            return null;
        }
        var obj = (bundle.Load(EncodeObjectNameInsideAssetBundle(name), typeof(T))) as T;
        return obj;
    }

    #endregion Public functions

    #region Static functions

    /// <summary>
    /// Disables HD, deletes the current extracted bundle, clears the unzip flag and reloads the
    /// "main" scene with the error window requested.
    /// </summary>
    public static void IOExceptionOccured()
    {
        GameSettings.ShowHD = false;
        RemoveAssetBundle();
        PlayerPrefs.SetInt(unzipFullSuccess, 0);
        PlayerPrefs.Save();
        AssetBundleLoader.ShouldShowErrorWindow = true;
        Application.LoadLevel("main");
    }

    #endregion Static functions

    #region Private functions

    /// <summary>
    /// Clears a stale extraction first, so a leftover partial file counts as absent.
    /// </summary>
    public bool ShoulBeUncompressed()
    {
        if (!IsCompressed)
        {
            return false;
        }

        CheckBundleComplete();

        return !File.Exists(GetBundleFilePath());
    }

    private void Register()
    {
        allAssetsBundle.SetValue(bundleFullName, this);
    }

    private void Unregister()
    {
        if (allAssetsBundle.ContainsKey(bundleFullName))
        {
            allAssetsBundle.Remove(bundleFullName);
        }
    }

    private void UnloadBundle()
    {
        if (!IsLoaded)
            return;

        // Unload(true) also destroys objects that were loaded from the bundle.
        bundle.Unload(true);
        GC.Collect();
        IsLoaded = false;
    }

    private bool DoLoadBundle()
    {
        // On failure the instance removes itself from the registry, so later Load calls through
        // AssetQualityManager fall back to Resources.
        if (!UncompressFileIfNeeded())
        {
            // Invalid file. Fall back on Standard
            GameSettings.ShowHD = false;
            AssetQualityManager.Instance.AssetsHDFailed();
            RemoveAssetBundle();
            UnloadBundle();
            Unregister();
            return false;
        }

        bundle = AssetBundle.CreateFromFile(GetBundleFilePath());
        IsLoaded = true;
        return true;
    }

    private bool UncompressFileIfNeeded()
    {
        // Older versions and unfinished extractions are removed before the existence check below,
        // so a partial file is not taken as complete.
        CheckPreviousBundles();
        CheckBundleComplete();

        if (!IsCompressed)
            return true;

        if (File.Exists(GetBundleFilePath()))
        {
            return true;
        }

        // The flag is cleared before unzipping, so if extraction is interrupted, the next
        // CheckBundleComplete deletes the partial file.
        PlayerPrefs.SetInt(unzipFullSuccess, 0);
        PlayerPrefs.Save();
        bool success = false;

        if(GetObbFilePath() == null)
        {
            return false;
        }

        if(!File.Exists(GetObbFilePath()))
        {
            return false;
        }

        // Extracts into persistentDataPath, the same folder where GetBundleFilePath looks for the
        // compressed-mode bundle.
        success = FileHelper.UnzipFile(GetObbFilePath(), Application.persistentDataPath);
        if(success)
        {
            PlayerPrefs.SetInt(unzipFullSuccess, 1);
        }
        else
        {
            PlayerPrefs.SetInt(unzipFullSuccess, 0);
        }

        PlayerPrefs.Save();
        return success;
    }

    /// <summary>
    /// Deletes extracted files for versions 1 to BundleVersion-1, for example version 2 deletes
    /// AssetBundleHigh1.unity3d.
    /// </summary>
    private void CheckPreviousBundles()
    {
        if (BundleVersion > 1)
        {
            for (int i = 1; i < BundleVersion; i++)
            {
                RemoveAssetBundle(i);
            }
        }
    }

    /// <summary>
    /// A missing key counts as 0, so the extracted bundle is deleted.
    /// </summary>
    private void CheckBundleComplete()
    {
        int unzipSuccess = 0;

        if(PlayerPrefs.HasKey(unzipFullSuccess))
        {
            unzipSuccess = PlayerPrefs.GetInt(unzipFullSuccess);
        }

        if(unzipSuccess == 0)
        {
            RemoveAssetBundle();
        }
    }

    /// <summary>
    /// A compressed bundle is read from its extracted copy in persistent data, and an uncompressed
    /// one from streaming assets.
    /// </summary>
    private string GetBundleFilePath()
    {
        return IsCompressed
            ? Path.Combine(Application.persistentDataPath, (bundleFullName + ".unity3d"))
            : Path.Combine(Application.streamingAssetsPath, (bundleFullName + ".unity3d"));
    }

    private string GetCompressedBundleFilePath()
    {
        return Path.Combine(Application.streamingAssetsPath, (bundleFullName + ".zip"));
    }

    private string EncodeObjectNameInsideAssetBundle(string fullPath)
    {
        return EncryptFullPaths ? FileHelper.EncryptPath(fullPath) : Path.GetFileName(fullPath);
    }

    /// <summary>
    /// Uses the static BundleName and BundleVersion, not the instance's bundleFullName.
    /// </summary>
    private static void RemoveAssetBundle()
    {
        RemoveAssetBundle(Path.Combine(Application.persistentDataPath, (BundleName + BundleVersion + ".unity3d")));
    }

    private void RemoveAssetBundle(int version)
    {
        RemoveAssetBundle(Path.Combine(Application.persistentDataPath, (BundleName + version + ".unity3d")));
    }

    private static void RemoveAssetBundle(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Reads the package name and versionCode from the Android PackageManager, and skips the call
    /// once obbVersion is nonzero.
    /// </summary>
    private static void PopulateOBBData()
    {
        if (obbVersion != 0)
            return;

        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            obbPackage = activity.Call<string>("getPackageName");

            AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", new object[] {
            obbPackage,
            0
        });

            obbVersion = packageInfo.Get<int>("versionCode");
        }
    }

    /// <summary>
    /// Returns "&lt;external storage&gt;/Android/obb/&lt;package&gt;", or null when external
    /// storage is not mounted.
    /// </summary>
    private static string GetExpansionFilePath()
    {
        PopulateOBBData();

        AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment");
        if (environment.CallStatic<string>("getExternalStorageState") != EnvironmentMediaMonted)
            return null;

        using (AndroidJavaObject storageDirectory = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
        {
            string path = storageDirectory.Call<string>("getPath");
            return string.Format("{0}/{1}/{2}", path, obbPath, obbPackage);
        }
    }

    private string GetObbFilePath()
    {
        // Builds a name of the form main.<version>.<package>.obb from the cached fields.
        string obbName = "main." + obbVersion + "." + obbPackage + ".obb";

        if(GetExpansionFilePath() == null)
        {
            return null;
        }
        return Path.Combine(GetExpansionFilePath(), obbName);
    }

    #endregion Private functions
}
