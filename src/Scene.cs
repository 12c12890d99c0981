using UnityEngine;

/// <summary>
/// One scene of the game, an object named after it. SceneManager instantiates its ManagedElements
/// (prefabs) when it loads and destroys them when it unloads, calls the hooks around both, and
/// opens InitMenu after loading.
/// </summary>
public class Scene : MonoBehaviour
{
	#region Fields

	public GameObject[] ManagedElements = new GameObject[0];

	/// <summary>
	/// The menu the scene opens on.
	/// </summary>
	public string InitMenu;

	#endregion

	#region Virtual methods

	/// <summary>
	/// The scene's objects exist; its menu is not open yet.
	/// </summary>
	public virtual void BeforeLoad()
	{
	}

	public virtual void AfterLoad()
	{
	}

	/// <summary>
	/// The scene's objects and menus still exist.
	/// </summary>
	public virtual void BeforeUnload()
	{
	}

	/// <summary>
	/// The scene's objects are destroyed.
	/// </summary>
	public virtual void AfterUnload()
	{
	}

	#endregion
}
