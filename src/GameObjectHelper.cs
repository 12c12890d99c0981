using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks a GameObject's hierarchy, and moves an object from one camera's view to another's.
/// </summary>
public static class GameObjectHelper
{
    #region Public methods

    /// <summary>
    /// The children of obj, inactive ones too, without obj itself; with recursive, their children
    /// too, depth first.
    /// </summary>
    public static List<GameObject> GetAllChildren(GameObject obj, bool recursive)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform descendant in obj.GetComponentsInChildren<Transform>(true))
        {
            if (descendant != obj.transform && (recursive || descendant.parent == obj.transform))
            {
                children.Add(descendant.gameObject);
            }
        }
        return children;
    }

    /// <summary>
    /// The components of type T on obj and everything below it; inactive objects only with
    /// includeInactive.
    /// </summary>
    public static List<T> GetAllComponentsInChildren<T>(GameObject obj, bool includeInactive) where T : Component
    {
        return new List<T>(obj.GetComponentsInChildren<T>(includeInactive));
    }

    /// <summary>
    /// The first component of type T on obj or, going up, on one of its parents; null when none
    /// has one. A collider of a child so finds the object it belongs to.
    /// </summary>
    public static T GetComponentInAncestor<T>(this GameObject obj) where T : Component
    {
        for (Transform current = obj.transform; current != null; current = current.parent)
        {
            T component = current.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    /// <summary>
    /// Moves obj from the view of one camera to the same place of another's: same screen point and
    /// depth, a size scaled by the ratio of the orthographic sizes, and the roll of the first
    /// camera taken off, so it looks the same on screen.
    /// </summary>
    public static void ChangeCamera(GameObject obj, Camera from, Camera to)
    {
        Transform transform = obj.transform;
        Vector3 screenPoint = from.WorldToScreenPoint(transform.position);
        transform.position = to.ScreenToWorldPoint(screenPoint);

        if (from.orthographicSize > 0f)
        {
            transform.localScale = transform.localScale * (to.orthographicSize / from.orthographicSize);
        }

        float roll = to.transform.eulerAngles.z - from.transform.eulerAngles.z;
        Vector3 angles = transform.eulerAngles;
        transform.rotation = Quaternion.Euler(angles.x, angles.y, angles.z + roll);
    }

    #endregion Public methods
}
