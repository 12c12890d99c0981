// Stands in for 2D Toolkit's sprite (tk2dSprite), a renderer that draws one sprite of a sprite
// collection. No mesh is built: it holds what the game sets (sprite id, colour, scale,
// collection) and carries the renderer that the game switches on and off.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    /// <summary>The collection the sprite draws from; null when no art is loaded.</summary>
    public tk2dSpriteCollectionData collection;

    private int _spriteId;
    private Color _color = Color.white;
    private Vector3 _scale = Vector3.one;

    protected void Awake()
    {
        // The toolkit's sprites always carry a mesh filter and a mesh renderer.
        if (GetComponent<MeshFilter>() == null)
        {
            gameObject.AddComponent<MeshFilter>();
        }
        if (GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    /// <summary>Id of the named sprite in the current collection, or -1 when it is not there.</summary>
    public int GetSpriteIdByName(string name)
    {
        return (collection == null) ? -1 : collection.GetSpriteIdByName(name);
    }

    /// <summary>The definition of the current sprite, or null when the collection has none.</summary>
    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return (collection == null) ? null : collection.GetSpriteDefinition(_spriteId);
    }

    public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
    }

    /// <summary>The toolkit rebuilds the mesh collider from the sprite's outline; there is no outline here.</summary>
    public void UpdateMeshCollider()
    {
    }
}
