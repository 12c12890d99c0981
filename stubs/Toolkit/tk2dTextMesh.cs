// Stands in for 2D Toolkit's text mesh (tk2dTextMesh), a renderer that builds a mesh of glyphs
// from a font. No mesh is built: it holds what the game sets (text, colour, scale, anchor) and
// carries the renderer the game switches on and off. Commit is where the toolkit rebuilds the
// mesh from these values; with no mesh there is nothing to rebuild.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";

    public Color color = Color.white;

    public Vector3 scale = Vector3.one;

    public TextAnchor anchor = TextAnchor.LowerLeft;

    protected void Awake()
    {
        // The toolkit's text meshes always carry a mesh filter and a mesh renderer.
        if (GetComponent<MeshFilter>() == null)
        {
            gameObject.AddComponent<MeshFilter>();
        }
        if (GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }
    }

    public void Commit()
    {
    }

    /// <summary>The game's own build of the toolkit adds this overload; it commits as Commit() does.</summary>
    public void Commit(bool force)
    {
        Commit();
    }
}
