using System.Collections.Generic;


/// <summary>
/// Base of every move: it carries the MoveType that picks its simulator and its byte layout.
/// Subclasses write that type as their first byte.
/// </summary>
public abstract class Move
{
	public MoveType MoveId;
	
	private List<IndependentObjectData> independentsObjects = new List<IndependentObjectData>();
	
	protected Move()
	{
	}
	
	public override string ToString()
	{
		return string.Format("[Move type={0}]", MoveId);
	}
	
	public void AddIndependentObject(IndependentObjectData data)
	{
		independentsObjects.Add(data);
	}
	
	public List<IndependentObjectData> GetIndependentObjects()
	{
		return independentsObjects;
	}
	
	/// <summary>
	/// Subclasses read their fields starting at first and return how many bytes they consumed.
	/// </summary>
	public abstract int InitWithBytes(byte[] bytes, int first);
	
	public abstract byte[] ToBytes();
}
