/*
 * Holds a tank's saved state, writes it as an eleven-byte record and spawns the matching tank
 * prefab. The layout is type, tank id, four-byte float life, four-byte float position and tank
 * number, and ToBytes writes the parts in the order InitWithBytes reads them.
 */
using System;
using UnityEngine;

[WorldObjectId(WorldObjectType.Tank)]
public class TankData : WorldObjectData
{
    public TankType TankId;
    public byte TankNumber;

    public TankData()
    {
        Type = WorldObjectType.Tank;
    }

    public override int InitWithBytes(byte[] bytes, int first)
    {
        // Starts at 1 to skip the type byte; the returned 11 still counts it.
        var position = 1;
        TankId = (TankType) bytes[first + position];
        position++;

        // Life is kept as a full float here, unlike the one-byte life of obstacles and bridges.
        Life = BitConverter.ToSingle(bytes, first + position);
        position += 4;

        Position = BitConverter.ToSingle(bytes, first + position);
        position += 4;

        TankNumber = bytes[first + position];
        position++;

        return position;
    }

    public override byte[] ToBytes()
    {
        var bNetworkContextType = new[]
                                      {
                                          (byte) Type
                                      };

        var bTankType = new[]
                            {
                                (byte) TankId
                            };

        var bLife = BitConverter.GetBytes(Life);

        var bPosition = BitConverter.GetBytes(Position);

        var bTankNumber = new[]
                              {
                                  TankNumber
                              };

        var allParts = new[] {bNetworkContextType, bTankType, bLife, bPosition, bTankNumber};

        var bytes = allParts.Merge();
        return bytes;
    }

    public override WorldObject ToObject()
    {
        // The prefab name is the enum member's name, so each TankType needs a prefab of exactly
        // that name under Prefabs/WorldObjects.
        var oryginalObject = AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/" + TankId);
        var newObject = UnityEngine.Object.Instantiate(oryginalObject) as GameObject;
        var tank = newObject.GetComponent<Tank>();

        tank.TankId = TankId;
        tank.MoveToPositionImmediately(Position, 0);
        tank.SetLifeImmediately(Life);

        return tank;
    }
}
