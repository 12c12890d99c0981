/*
 * Records where each menu plane starts so the planes can be put back later, and returns the
 * planes' render textures to the shared pool.
 */
using UnityEngine;
public class ChangeMenuPlanes : MonoBehaviour {
    private Vector3[] initPositions;

    public GameObject[] Planes;

    public static ChangeMenuPlanes Instance { get; private set; }

    public void Awake()
    {
        // The last instance to wake becomes the static Instance; the logout handler calls Reinit
        // through it.
        Instance = this;

        initPositions = new Vector3[Planes.Length];
        for (int i = 0; i < Planes.Length; ++i)
            initPositions[i] = Planes[i].transform.position;
    }

    public void Reinit()
    {
        for (int i = 0; i < Planes.Length; ++i)
            Planes[i].transform.position = initPositions[i];
    }

    public void ReleaseTextures()
    {
        foreach(var plane in Planes)
            if (plane.renderer.sharedMaterial.mainTexture != null) {
                RenderTexturePool.Push(plane.renderer.sharedMaterial.mainTexture as RenderTexture);
            }
    }
}
