/// <summary>
/// Finishes a wait move by scheduling a task Time seconds ahead that reports success.
/// </summary>
public class WaitSimulator : MoveSimulator
{
	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
		WaitMove waitMove = move as WaitMove;
		Scheduler.Instance.AddTask(waitMove.Time, delegate {
			if (onFinish != null)
			{
				onFinish(true);
			}
		});
	}
}
