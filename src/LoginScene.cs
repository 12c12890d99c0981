/*
 * Sets up the login screen as a Scene. On Awake it loads the password, welcome, login and
 * version-error menu prefabs through AssetQualityManager and adds them to the inherited
 * ManagedElements. AfterLoad shows the menu title over a background with no rendered image, which
 * drops any screenshot that WorldScene.BeforeUnload installed. AfterUnload hides the title and
 * clears the image again.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

public class LoginScene : Scene
{
    #region Constructors  

    public LoginScene()
    {
    }

    #endregion

    #region MonoBehaviour members

    public void Awake()
    {
        AddQualityDependentObjects();
    }

    void Update()
    {
    }

    #endregion

    #region Scene methods

    public override void AfterLoad()
    {
        MenuBackground.Instance.SetTitleVisible(true);
        MenuBackground.Instance.SetRenderedBackground(null);
    }

    public override void AfterUnload()
    {
        MenuBackground.Instance.SetTitleVisible(false);
        MenuBackground.Instance.SetRenderedBackground(null);
    }

    public override void BeforeUnload()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// The six loaded prefabs are combined with whatever ManagedElements already holds, so any
    /// elements the base Scene listed are kept.
    /// </summary>
    private void AddQualityDependentObjects()
    {
        GameObject[] prefabsToLoad = new GameObject[]
        {
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/EnterPasswordMenu"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/ResetPasswordMenu"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/WelcomeMenu"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/LoginMenu"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/VersionErrorMenu"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/NewVersionErrorMenu"),
        };

        ManagedElements = ArrayHelper.Merge(ManagedElements, prefabsToLoad);
    }

    #endregion
}
