/*
 * Keeps one lazily created pool of lobby rows built from a prefab. Push hides a row, detaches it
 * and resets its scale, undoing the shrink left by a delete animation; Pop reactivates the row and
 * refits it to the current resolution.
 */
using UnityEngine;

public class LobbyElementPool : Pool<LobbyElement>
{
    private static LobbyElementPool instance;

    public static LobbyElementPool Instance
    {
        get
        {
            if (instance == null)
                instance = new LobbyElementPool();

            return instance;
        }
    }

    protected override LobbyElement CreateElement()
    {
        var row = Object.Instantiate(AssetQualityManager.Instance.Load<GameObject>("Prefabs/Menus/LobbyElement")) as GameObject;
        return row.GetComponent<LobbyElement>();
    }

    protected override void AfterPush(LobbyElement element)
    {
        element.gameObject.SetActiveRecursively(false);
        element.transform.parent = null;
        element.transform.localScale = Vector3.one;
    }

    protected override void BeforePop(LobbyElement element)
    {
        element.gameObject.SetActiveRecursively(true);
        element.FitToResolution();
    }
}
