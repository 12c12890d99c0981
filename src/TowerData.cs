/*
 * Supplies the tower's type tag and prefab; byte handling and spawning come from ObstacleData.
 */
using UnityEngine;

[WorldObjectId(WorldObjectType.Tower)]
public class TowerData : ObstacleData
{
    public TowerData()
    {
        Type = WorldObjectType.Tower;
    }

    protected override GameObject GetOryginalObject()
    {
        return AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/Tower1");
    }
}
