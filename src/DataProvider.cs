/*
 * Holds a first-in, first-out queue of game moves and an initial map for subclasses that fill it
 * from different sources. InitMoves parses a byte package into Move objects and attaches any
 * independent-object data carried before each move. GetMove then hands the moves out one at a time
 * from the front. OnMoveHandler is a public callback slot that subclasses may raise when they
 * enqueue a move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public abstract class DataProvider
{
    public DelegateMoveMade OnMoveHandler = null;

    protected MapData mapData;

    protected List<Move> moves = new List<Move>();

    private bool hasSeed = false;
    private int seed = 0;
	
	protected DataProvider()
    {

    }
	
	/// <summary>
	/// Expected layout: one count byte, then for each move a four-byte length, that many bytes of
	/// independent-object data, a move type byte and the move's own bytes. BitConverter reads the
	/// length in the platform's byte order.
	/// </summary>
	public virtual void InitMoves(byte[] data)
    {
		// Queued moves are dropped even when data is null.
		moves.Clear();
		
		if (data != null)
		{
	        ArrayHelper.PrintByteArray( data );
	
	        // CreateMapData returns its start unchanged, so the count is read from the first byte
	        // and at most 255 moves fit.
	        int position = CreateMapData( data, 0 );
	
	        int count = (int)data[position];
	        position++;
	
	        for (int i = 0; i < count; i++)
	        {
	            int lengthOfBatch = BitConverter.ToInt32(data, position);
	            position += 4;
	            int start = position;
	            // The type byte follows the object block; with count 1 and length 0 it is at index
	            // 5.
	            position += lengthOfBatch;

                Move move = CreateMove(data[position]);

                Debug.Log("Dodaje ruch " + move);

                // InitWithBytes returns how many bytes it consumed, which advances position to the
                // next record.
                position += move.InitWithBytes(data, position);

                // A zero length means the move carries no independent object.
                if (lengthOfBatch > 0)
                {
                    InitIndependentObject(move, data, start, lengthOfBatch);
                }

                moves.Add(move);
	        }
		}
    }
	
	public virtual void InitMap(byte[] data)
    {
        if (data == null)
        {
            mapData = null;
            return;
        }

        mapData = new MapData();
		mapData.InitWithBytes(data);
    }

    /// <summary>
    /// Removes and returns the oldest move, or null when the queue is empty.
    /// </summary>
    public Move GetMove()
    {
        if (moves.Count > 0)
        {
            Move move = moves[0];

            moves.Remove(move);
            return move;
        }
        return null;
    }

    public MapData GetInitialMap()
    {
        return mapData;
    }

    public bool CheckSeed() { return this.hasSeed; }
	
	public int GetSeed() { return seed; }

    public void ClearMoves()
    {
		moves.Clear();
    }

    /// <summary>
    /// Returns the list of the first queued move that has any, without merging lists or removing
    /// moves.
    /// </summary>
    public List<IndependentObjectData> GetIndependentObjects()
    {
        foreach (Move move in moves)
        {
            if (move.GetIndependentObjects().Count > 0)
            {
                return move.GetIndependentObjects();
            }
        }
        return new List<IndependentObjectData>();
    }

    #region Override methods
    private void PrintBytes(byte[] bytes)
    {
        for (int i = 0; i < bytes.Length; i++)
        {

        }
    }

    private int CreateMapData(byte[] bytes, int begin)
    {
        return begin;
    }

    /// <summary>
    /// Every shot type maps to the same Shot class; ids not listed give null.
    /// </summary>
    private Move CreateMove(byte id)
    {
        switch ((MoveType) id)
        {
            case MoveType.Drive:
                return new Drive();

            case MoveType.BaseShot:
            case MoveType.SniperShot:
            case MoveType.SplashShot:
            case MoveType.GrenadeShot:
            case MoveType.SeedShot:
            case MoveType.SuperShot:
            case MoveType.MegaShot:
            case MoveType.DisintegratorShot:
            case MoveType.GrenadeRegularShot:
            case MoveType.ShotgunShot:
            case MoveType.MineShot:
            case MoveType.NukeShot:
                return new Shot();

            case MoveType.ChangePlayer:
                return new ChangePlayer();
            
            case MoveType.BuyFuel:
                return new BuyFuel();

            case MoveType.TutorialBegin:
                return new TutorialBegin();

            case MoveType.TutorialScale:
                return new TutorialScale();

            case MoveType.TutorialMove:
                return new TutorialMove();

            case MoveType.TutorialShop:
                return new TutorialShop();

            case MoveType.TutorialShot:
                return new TutorialShot();

            case MoveType.TutorialSpecialWeapons:
                return new TutorialSpecialWeapons();
			
			case MoveType.Wait:
				return new WaitMove();
        }
        return null;
    }

    private void InitIndependentObject(Move move, byte[] bytes, int position, int size)
    {
        // The block's first byte is read as the world object type, and InitWithBytes parses the
        // whole block starting at that byte.
        IndependentObjectData data = WorldObjectData.CreateDataWithId((WorldObjectType)bytes[position]) as IndependentObjectData;
        data.InitWithBytes(bytes, position);
        move.AddIndependentObject(data);
    }
    #endregion

    #region Definitions
    public delegate void DelegateMoveMade();
    #endregion
}
