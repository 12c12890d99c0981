/*
 * Holds a bridge's saved state, turns it into and out of a flat byte record, and builds the live
 * Bridge from the Bridge prefab. The record is seven bytes: type, one-byte life, four-byte float
 * position and a one-byte destructible flag, and ToBytes writes them in the order InitWithBytes
 * reads them.
 */
using System;
using UnityEngine;

[WorldObjectId(WorldObjectType.Bridge)]
public class BridgeData : WorldObjectData
{
    public bool CanBeDestroyed = false;

    public BridgeData()
    {
        Type = WorldObjectType.Bridge;
    }

    public override int InitWithBytes(byte[] bytes, int first)
    {
        // Starts at 1 to skip the type byte at offset 0, which the constructor already fixes; the
        // returned 7 still counts that byte.
        var position = 1;

        Life = bytes[first + position];
        position += 1;

        Position = BitConverter.ToSingle(bytes, first + position);
        position += 4;

        // Any byte other than 1 reads as false.
        CanBeDestroyed = bytes[first + position] == 1;
        position += 1;

        return position;
    }

    public override byte[] ToBytes()
    {
        var bType = new[]
                            {
                                (byte) Type
                            };

        // Life is cut to one byte and any fraction is dropped, so 2.7 is stored as 2.
        var bLife = new[]
                        {
                            (byte) Life
                        };

        var bPosition = BitConverter.GetBytes(Position);

        var bCanBeDestroyed = new[]
                                  {
                                      (byte) (CanBeDestroyed ? 1 : 0)
                                  };

        var allParts = new[] {bType, bLife, bPosition, bCanBeDestroyed};

        return allParts.Merge();
    }

    public override WorldObject ToObject()
    {
        var oryginalObject = AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/Bridge");
        var newObject = UnityEngine.Object.Instantiate(oryginalObject) as GameObject;
        var obstacle = newObject.GetComponent<Bridge>();

        obstacle.MoveToPositionImmediately(Position, 0);
        obstacle.SetLifeImmediately(Life);
        obstacle.CanBeDestroyed = CanBeDestroyed;

        return obstacle;
    }
}
