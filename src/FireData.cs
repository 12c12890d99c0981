/*
 * Describes a fire obstacle built from the fire animation prefab; it reuses ObstacleData's
 * six-byte record, but its own ToObject places the object without the tower-height collider
 * scaling that the base applies.
 */
using UnityEngine;

[WorldObjectId(WorldObjectType.Fire)]
public class FireData : ObstacleData
{
    public FireData()
    {
        Type = WorldObjectType.Fire;
    }

    public override WorldObject ToObject()
    {
        var oryginalObject = GetOryginalObject();
        var newObject = UnityEngine.Object.Instantiate(oryginalObject) as GameObject;
        var obstacle = newObject.GetComponent<Obstacle>();

        obstacle.MoveToPositionImmediately(Position, 0);
        obstacle.SetLifeImmediately(Life);

        return obstacle;
    }

    protected override GameObject GetOryginalObject()
    {
        return AssetQualityManager.Instance.Load<GameObject>("Prefabs/Effects/FireAnimation");
    }
}
