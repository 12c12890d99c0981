/*
 * Supplies the stone's type tag and prefab; byte handling and spawning come from ObstacleData.
 */
using UnityEngine;

[WorldObjectId(WorldObjectType.Stone)]
public class StoneData : ObstacleData
{
    public StoneData()
    {
        Type = WorldObjectType.Stone;
    }

    protected override GameObject GetOryginalObject()
    {
        return AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/Stone1");
    }
}
