/*
 * Wraps parsed server moves in player changes. A non-empty list gets an initial ChangePlayer away
 * from the player at the front, and an empty one gets a one-second wait. A ChangePlayer back to
 * the player always closes the queue.
 */
using UnityEngine;


public class ServerDataProvider : PackageDataProvider
{
    public ServerDataProvider()
    {

    }

    public override void InitMoves(byte[] data)
    {
        base.InitMoves(data);

		if (moves.Count > 0)
		{
			AddInitialPlayerChange();
		}
		else
		{
			AddInitialWait();
		}

        AddFinishPlayerChange();
    }

    private void AddInitialPlayerChange()
    {
        ChangePlayer change = new ChangePlayer();
        change.ChangeToPlayer = false;
        change.IsInitialChange = true;

        moves.Insert(0, change);
    }

    private void AddFinishPlayerChange()
    {
        ChangePlayer change = new ChangePlayer();
        change.ChangeToPlayer = true;
        change.IsInitialChange = false;

        moves.Add(change);
    }
	
	private void AddInitialWait()
	{
		WaitMove move = new WaitMove();
		move.Time = 1f;
		moves.Add(move);
	}
}
