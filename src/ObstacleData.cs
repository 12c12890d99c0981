/*
 * Base for static obstacles: subclasses supply a prefab, and this class reads and writes a
 * six-byte record (type, one-byte life, float position) and spawns an Obstacle on the planet
 * surface at height 0.
 */
using System;
using UnityEngine;

public abstract class ObstacleData : WorldObjectData
{
    protected abstract GameObject GetOryginalObject();

    public override WorldObject ToObject()
    {
        var oryginalObject = GetOryginalObject();
        var newObject = UnityEngine.Object.Instantiate(oryginalObject) as GameObject;
        var obstacle = newObject.GetComponent<Obstacle>();
        // Scales the collider's transform evenly by the balance tower height, so a value of 1.5
        // gives a scale of (1.5, 1.5, 1.5).
        obstacle.collider.transform.localScale = Balance.CurrentBalance.TowerHeight*Vector3.one;
        obstacle.MoveToPositionImmediately(Position, 0);
        obstacle.SetLifeImmediately(Life);

        return obstacle;
    }

    public override int InitWithBytes(byte[] bytes, int first)
    {
        // Unlike BridgeData and TankData, the type byte at offset 0 is read back here instead of
        // skipped.
        int position = 0;
        Type = (WorldObjectType) bytes[first + position];
        position++;

        Life = bytes[first + position];
        position++;

        Position = BitConverter.ToSingle(bytes, first + position);
        position += 4;

        return position;
    }

    public override byte[] ToBytes()
    {
        var bType = new[]
                            {
                                (byte) Type
                            };

        var bLife = new[]
                        {
                            (byte) Life
                        };

        var bPosition = BitConverter.GetBytes(Position);

        var allParts = new[] {bType, bLife, bPosition};
        return allParts.Merge();
    }
}
