// Stands in for 2D Toolkit's sprite collection (tk2dSpriteCollectionData) and its sprite
// definition: the atlas a sprite draws from. Only the sprite names are kept; no texture or mesh
// data exists here. With no art loaded the collection has no definitions, so no name is found.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    /// <summary>The sprites of the collection; the index is the sprite id.</summary>
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    /// <summary>Id of the sprite with this name, or -1 when the collection has none.</summary>
    public int GetSpriteIdByName(string name)
    {
        if (spriteDefinitions != null)
        {
            for (int i = 0; i < spriteDefinitions.Length; i++)
            {
                if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>The definition with this id, or null when there is none.</summary>
    internal tk2dSpriteDefinition GetSpriteDefinition(int spriteId)
    {
        if (spriteDefinitions == null || spriteId < 0 || spriteId >= spriteDefinitions.Length)
        {
            return null;
        }
        return spriteDefinitions[spriteId];
    }
}
