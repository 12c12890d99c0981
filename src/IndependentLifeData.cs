/*
 * Supplies the life pickup's type tag and prefab path, while reading, writing and spawning come
 * from IndependentObjectData.
 */
using UnityEngine;

[WorldObjectId(WorldObjectType.IndependentLife)]
public class IndependentLifeData : IndependentObjectData
{
    public IndependentLifeData()
    {
        Type = WorldObjectType.IndependentLife;
    }

    protected override GameObject GetOryginalObject()
    {
        return AssetQualityManager.Instance.Load<GameObject>("Prefabs/IndependentObjects/IndepenentLife");
    }
}
