/*
 * Registers itself as Instance in Awake, then in Start scales to the menu camera's view, hides its
 * renderer and records the scale.
 */
using UnityEngine;

public class MenuChangePlane : MonoBehaviour
{
	public static MenuChangePlane Instance { get; private set; }

	public Vector3 PlaneLocalScale { get; private set; }

	public void Awake()
	{
		Instance = this;
	}

	public void Start()
	{
		Vector3 size = PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera);
		// X and Z get a tenth of the view size; Y stays 1.
		base.transform.localScale = new Vector3(0.1f * size.x, 1f, 0.1f * size.y);
		base.renderer.enabled = false;
		PlaneLocalScale = base.transform.localScale;
	}
}
