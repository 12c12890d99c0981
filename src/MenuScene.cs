/*
 * Scene for the main menu lobby. Before loading, it seeds the current player with no data when
 * offline, and it turns tutorial mode off on every load. After loading, it places the invitation
 * menu beside the Lobby menu. If a PlayerInfoEditor object exists, it also switches off menu
 * input, the menu camera and the background camera. Awake adds the Lobby and invitation menu
 * prefabs to the inherited ManagedElements.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Entities;

public class MenuScene : Scene
{
    #region Constructors

    public MenuScene()
    {
    }

    #endregion

    #region MonoBehaviour members

    public void Awake()
    {
        AddQualityDependentObjects();
    }

    #endregion

    #region Scene methods

    public override void BeforeLoad()
    {
        if (OfflineMode.IsOffline)
        {
            CurrentPlayer.Initialize(null);
        }

        TutorialMode.DeactivateTutorial();
    }

    public override void AfterLoad()
    {
        // The offset is the menu camera's visible width from PositionHelper.GetSize, so the
        // invitation menu sits just off-screen to the right of the Lobby. AfterPosition is called
        // only once that position has been set.
        MainMenuManager.Instance.Menus["FacebookMenu"].transform.position = MainMenuManager.Instance.Menus["Lobby"].gameObject.transform.position +
                                                                            new Vector3(PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x, 0, 0);
        MainMenuManager.Instance.Menus["FacebookMenu"].GetComponent<FacebookInvitationMenu>().AfterPosition();

        if (FindObjectOfType(typeof(PlayerInfoEditor)) != null)
        {
            MainMenuManager.Instance.EnableInput = false;
            MainMenuManager.Instance.MenuCamera.enabled = false;
            MenuBackground.Instance.BackgroundCamera.enabled = false;
        }
    }

    #endregion

    #region Methods

    private void AddQualityDependentObjects()
    {
        GameObject[] prefabsToLoad = new GameObject[]
        {
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/Lobby"),
            AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/FacebookMenu"),
        };

        ManagedElements = ArrayHelper.Merge(ManagedElements, prefabsToLoad);
    }

    #endregion
}
