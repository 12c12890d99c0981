/*
 * Loads game assets according to a quality level that is chosen once in Awake and stored on a
 * singleton that persists across scenes. Each AssetQuality enum member carries an
 * AssetQualityDirectory attribute that names its Resources folder, and GetQualityDirectory reads
 * that attribute by reflection. Load tries a chain of sources in order and returns the first asset
 * it finds. LocalAssetBundle calls AssetsHDFailed through Instance when the high-quality bundle
 * cannot be prepared, which switches every later Load to Resources.
 */
using System;

using ICSharpCode.SharpZipLib.Zip;


using UnityEngine;

/// <summary>
/// Placed on AssetQuality enum members, and its Directory is the Resources subfolder for that
/// quality.
/// </summary>
public class AssetQualityDirectory : Attribute
{
    public AssetQualityDirectory(string dir)
    {
        Directory = dir;
    }

    public string Directory { get; private set; }
}

public class AssetQualityManager : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static AssetQualityManager Instance { get; private set; }

    /// <summary>
    /// Joined with LocalAssetBundle.BundleVersion to form the key into LocalAssetBundle.Bundles, so
    /// it must match a registered bundle's base name: "AssetBundleHigh" with version 2 gives
    /// "AssetBundleHigh2".
    /// </summary>
    public string HighAssetsAssetBundleName;
    public AssetQuality Quality { get; private set; }

    #endregion Properties

    #region Variables

    private string currentQualityDir;
    private string commonQualityDir;

    #endregion Variables

    #region Unity functions

    public void Awake()
    {
        DontDestroyOnLoad(gameObject);

        Instance = this;

        // Retrieve Quality setting value and calculate the source directories
        Quality = RetrieveAssetQuality();
        currentQualityDir = GetQualityDirectory(Quality) + "/";
        commonQualityDir = "Common/";

        DontDestroyOnLoad(gameObject);
    }

    #endregion Unity functions

    #region Public functions

    /// <summary>
    /// The lookup order is the quality's own source (the Low folder for Low, otherwise the high
    /// bundle), then Common/, then the Low folder, then the bare path. Null is returned only when
    /// all of them miss.
    /// </summary>
    public T Load<T>(string path) where T : UnityEngine.Object
    {
        T asset = null;
        if (Quality == AssetQuality.Low)
        {
            asset = (Resources.Load(GetQualityDirectory(AssetQuality.Low) + "/" + path)) as T;
        }
        else
        {
            asset = LocalAssetBundle.Bundles[HighAssetsAssetBundleName + LocalAssetBundle.BundleVersion].Load<T>(path);
        }

        if (asset != null)
        {
            return asset;
        }

        asset = (Resources.Load(commonQualityDir + path)) as T;

        if (asset != null)
        {
            return asset;
        }

        asset = Resources.Load(GetQualityDirectory(AssetQuality.Low) + "/" + path) as T;

        if (asset != null)
        {
            return asset;
        }

        return (Resources.Load(path)) as T;
    }

    /// <summary>
    /// After this runs, Quality is Low, so Load no longer touches the asset bundle.
    /// </summary>
    public void AssetsHDFailed()
    {
        Debug.LogError("AssetsHDFailed");
        GameSettings.ShowHD = false;
        Quality = AssetQuality.Low;
    }

    #endregion Public functions

    #region Private functions

    /// <summary>
    /// This base version always returns Low, and subclasses may override it.
    /// </summary>
    public virtual AssetQuality RetrieveAssetQuality()
    {
        Debug.Log("AssetQuqlityManager::Premium Off()");
        return AssetQuality.Low;
    }

    private string GetQualityDirectory(AssetQuality quality)
    {
        // For an enum value, GetMember(ToString()) finds the matching enum field. Every member
        // passed in must carry the attribute, or attrs[0] throws.
        object[] attrs = quality.GetType().GetMember(quality.ToString())[0].GetCustomAttributes(typeof(AssetQualityDirectory), false);
        AssetQualityDirectory myAttribute = (attrs[0] as AssetQualityDirectory);
        return myAttribute.Directory;
    }

    #endregion Private functions
}
