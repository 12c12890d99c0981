/*
 * Serialises the map's world objects to bytes and back as a four-byte integer header followed by
 * each object's own bytes, concatenated. Planet and river are not written, and reading resets them
 * to Planet1 and River1. Reading skips as many bytes after the header as the header's value.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class MapData
{
    public PlanetType planet;
    public RiverType river;

    public List<WorldObjectData> objects = new List<WorldObjectData>();
    
    public byte[] ToBytes()
    {
        int length = 0;
        byte[] lengthBytes = BitConverter.GetBytes(length);
        byte[][] objectsBytes = new byte[objects.Count][];
        for (int i = 0; i < objects.Count; i++)
        {
            objectsBytes[i] = objects[i].ToBytes();
        }
        byte[] nestedObjectsBytes = ArrayHelper.Merge(objectsBytes);
        return ArrayHelper.Merge(new byte[][]{
            lengthBytes,
            nestedObjectsBytes
        });
    }

    public void InitWithBytes(byte[] bytes)
    {
        planet = PlanetType.Planet1;
        river = RiverType.River1;
        objects.Clear();

        int current = 0;

        int objectsLength = BitConverter.ToInt32(bytes, current);
        current += 4;

        current += objectsLength;

        while (current < bytes.Length)
        {
            // Each object starts with its type byte; its InitWithBytes returns how many bytes it
            // consumed, which advances the cursor.
            WorldObjectData objectData = WorldObjectData.CreateDataWithId((WorldObjectType) bytes[current]);
            current += objectData.InitWithBytes(bytes, current);
            objects.Add(objectData);
        }
    }
}
