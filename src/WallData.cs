/*
 * Supplies the wall's type tag and prefab; byte handling and spawning come from ObstacleData.
 */
using UnityEngine;

[WorldObjectId(WorldObjectType.Wall)]
public class WallData : ObstacleData
{
    public WallData()
    {
        Type = WorldObjectType.Wall;
    }

    protected override GameObject GetOryginalObject()
    {
        return AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/Wall1");
    }
}
