/*
 * Abstract base for world object data that converts to a world object and to and from bytes. A
 * static constructor maps each WorldObjectType to the subclass that carries a matching
 * WorldObjectId attribute, and CreateDataWithId creates that subclass through its parameterless
 * constructor.
 */
using System;
using System.Collections.Generic;

public abstract class WorldObjectData
{
	private static Dictionary<WorldObjectType,Type> mapIdToData;
	
	public WorldObjectType Type;
	
	public float Position;

	public float Life;
	
	public abstract WorldObject ToObject();
		
	public abstract int InitWithBytes(byte[] bytes, int first);
	
	public abstract byte[] ToBytes();
	
	protected WorldObjectData()
	{
	}

	static WorldObjectData()
	{
		MapObjectTypesToDataClasses();
	}

	public static WorldObjectData CreateDataWithId(WorldObjectType id)
	{
		// An id with no attributed subclass makes the dictionary indexer throw
		// KeyNotFoundException.
		Type type = mapIdToData[id];
		
		return Activator.CreateInstance(type) as WorldObjectData;
	}
	
	private static void MapObjectTypesToDataClasses()
	{
		List<Type> types = ReflectionHelper.GetAllSubclassOf<WorldObjectData>(false);
		Dictionary<Type,WorldObjectId> attributes = ReflectionHelper.MapClassToAttributes<WorldObjectId>(types,false,false);	
		
		mapIdToData = new Dictionary<WorldObjectType,Type>();
		
		foreach(var item in attributes)
		{
			mapIdToData.SetValue(item.Value.Id,item.Key);	
		}
	}
}

[AttributeUsage(AttributeTargets.Class)]
public class WorldObjectId : Attribute
{
	public WorldObjectId(WorldObjectType id)
	{
		Id = id;
	}
	
	public WorldObjectType Id {get;private set;}
}
