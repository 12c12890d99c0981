/*
 * Base type whose ProcessMove plays one move and reports through its callback.
 */
using UnityEngine;

public abstract class MoveSimulator
{
	private MoveSimulationFinish OnMoveEnd;

	public abstract void ProcessMove(Move move, MoveSimulationFinish onFinish);
}
