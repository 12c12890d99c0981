/*
 * Waits one scheduled second, then refills the current tank to the balance's initial fuel plus its
 * fuel modifier, and reports success if a callback exists.
 */
using UnityEngine;

public class BuyFuelSimulator : MoveSimulator
{
	#region implemented abstract members of MoveSimulator
	
	public BuyFuelSimulator ()
	{
	}

	public override void ProcessMove (Move move, MoveSimulationFinish onFinish)
	{
		Scheduler.Instance.AddTask(1f,delegate {
			Map.Instance.CurrentTank.Fuel = 
				Balance.CurrentBalance.InitialTankFuel + Map.Instance.CurrentTank.FuelModifier;
			
			if (onFinish != null)
				onFinish(true);
		});
			
	}
	
	#endregion
}
