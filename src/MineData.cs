/*
 * Describes a mine obstacle: it shares ObstacleData's byte record but spawns from its own prefab,
 * sizes the trigger sphere from balance and skips the base's tower-height collider scaling.
 */
using UnityEngine;

[WorldObjectId(WorldObjectType.Mine)]
public class MineData : ObstacleData
{
    public MineData()
    {
        Type = WorldObjectType.Mine;
    }

    /// <summary>
    /// The trigger sphere radius is the activation distance, and the mine sits at height 0.16.
    /// </summary>
    public override WorldObject ToObject()
    {
        var oryginalObject = GetOryginalObject();
        var newObject = UnityEngine.Object.Instantiate(oryginalObject) as GameObject;
        var obstacle = newObject.GetComponent<Obstacle>();
        // GetComponent on the obstacle searches that same GameObject, so the prefab root has to
        // carry a SphereCollider.
        var sphereCollider = obstacle.GetComponent<SphereCollider>();
        sphereCollider.radius = Balance.CurrentBalance.MineShotActivateDistance;
        obstacle.MoveToPositionImmediately(Position, 0.16f);
        obstacle.SetLifeImmediately(Life);

        return obstacle;
    }

    protected override GameObject GetOryginalObject()
    {
        return AssetQualityManager.Instance.Load<GameObject>("Prefabs/Effects/MineObstacle");
    }
}
