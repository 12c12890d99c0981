/*
 * Supplies the tree's type tag and prefab; byte handling and spawning come from ObstacleData.
 */
using UnityEngine;

[WorldObjectId(WorldObjectType.Tree)]
public class TreeData : ObstacleData
{
    public TreeData()
    {
        Type = WorldObjectType.Tree;
    }

    protected override GameObject GetOryginalObject()
    {
        return AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/Tree1");
    }
}
