/*
 * Base for free-moving pickups: subclasses give only a prefab through GetOryginalObject, and this
 * class handles a five-byte record (type byte plus float position) and spawns the live
 * IndependentObject at the balance pickup height.
 */
using System;
using UnityEngine;

public abstract class IndependentObjectData : WorldObjectData
{
    protected abstract GameObject GetOryginalObject();

    /// <summary>
    /// Not part of the byte record; InitWithBytes fills it from the current balance.
    /// </summary>
    public float Velocity;

    public override int InitWithBytes(byte[] bytes, int first)
    {
        int position = 0;
        Type = (WorldObjectType) bytes[first + position];
        position++;

        Position = BitConverter.ToSingle(bytes, first + position);
        position += 4;

        // Velocity comes from Balance at load time, so a reloaded pickup moves at whatever speed
        // the current balance sets, not a saved one.
        Velocity = Balance.CurrentBalance.IndependentObjectVelocity;

        return position;
    }

    public override byte[] ToBytes()
    {
        var typeBytes = new[]
                        {
                            (byte) Type
                        };

        var positionBytes = BitConverter.GetBytes(Position);

        var bytes = new[] {typeBytes, positionBytes};

        return bytes.Merge();
    }

    public override WorldObject ToObject()
    {
        var oryginalObject = GetOryginalObject();
        var newObject = UnityEngine.Object.Instantiate(oryginalObject) as GameObject;
        var independentObject = newObject.GetComponent<IndependentObject>();

        independentObject.MoveToPositionImmediately(Position, Balance.CurrentBalance.IndependentObjectHeight);
        independentObject.Velocity = Velocity;

        // Every type other than IndependentLife maps to Money.
        independentObject.Type = Type == WorldObjectType.IndependentLife
                                                     ? IndependentObjectType.Life
                                                     : IndependentObjectType.Money;

        return independentObject;
    }
}
