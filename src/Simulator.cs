using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Drives a match from two data providers. Init builds the map and its independent objects.
/// StartSimulation then runs one move at a time: it takes a move, sets simulatorLock, and hands the
/// move to a MoveSimulator chosen by its MoveId. When that simulator reports back, the lock is
/// cleared and StartSimulation pulls the next move. Providers that signal a new move only start a
/// simulation while no move is running.
/// </summary>
public class Simulator
{
	private List<DataProvider> dataProviders;
	/// <summary>
	/// Set while a move is running, so OnMoveHandler does not start a second one on top of it.
	/// </summary>
	private bool simulatorLock = false;
	private Move currentMove;

	public ActionDelegate<Move> OnMoveStarted;
	public ActionDelegate<Move, bool> OnMoveFinished;

	public Simulator(DataProvider firstDataProvider, DataProvider secondDataProvider)
	{
		dataProviders = new List<DataProvider>();
		dataProviders.Add(firstDataProvider);
		dataProviders.Add(secondDataProvider);

		AddListeners();
	}
	
	public void Init()
	{
		bool createdMap = false;
		
		//for map loading
		foreach (DataProvider provider in dataProviders)
		{
			// Providers are checked in constructor order, so the first provider's map wins if both
			// have one.
			if (provider.GetInitialMap() != null)
			{
				Map.Instance.LoadMap(provider.GetInitialMap());
				createdMap = true;
				break;
			}
		}
		
		//for tutorial
		if (!createdMap)
		{
			// With no ready map, any TutorialDataProvider gives a tutorial map, and otherwise a
			// fresh map is created.
			foreach (DataProvider provider in dataProviders)
			{
				if (provider is TutorialDataProvider)
				{
					Map.Instance.CreateTutorialMap();
					createdMap = true;
					break;
				}
			}
			
			if (!createdMap)
			{
				Map.Instance.CreateMap();
			}
		}
		
		
        // Independent objects from both providers are added, one after the other.
        foreach (DataProvider provider in dataProviders)
        {
            if (provider.GetIndependentObjects().Count > 0)
            {
                Map.Instance.CreateIndependentObjects(provider.GetIndependentObjects());
            }
        }
	}

	public void StartSimulation()
	{
		// Providers are asked in list order, so a pending move from the first provider always runs
		// before one from the second.
		foreach (DataProvider provider in dataProviders)
		{
            Move move = provider.GetMove();
			if (move != null)
			{
				// Locked before processing, since the move may raise provider events that would
				// otherwise re-enter StartSimulation.
				simulatorLock = true;
                ProcessMove(move, OnMoveSimulationFinish);
				break;
			}
		}
	}
    
    public void ProcessMove(Move move, MoveSimulationFinish onFinish)
    {
        // SetIndependentObjects calls its callback at once, so the simulator is created and
        // started in this same call.
        SetIndependentObjects(move, delegate {
            MoveSimulator simulator = CreateSimulatorForMove(move);
		    if (simulator != null)
		    {
		        if (OnMoveStarted != null)
			        OnMoveStarted(move);
			
			    currentMove = move;
			    simulator.ProcessMove(move, onFinish);
		    }
        });
    }
    
    public void CancelChangePlayer()
    {
        // Also clears pending moves from every UserDataProvider, and only from those.
        GameGui.Instance.NotifyShotCanceled();
        
        foreach (DataProvider provider in dataProviders)
        {
            if (provider is UserDataProvider)
            {
                provider.ClearMoves();
            }
        }
    }

	/// <summary>
	/// All the shot move types share ShotSimulator; a MoveId not listed returns null, and
	/// ProcessMove then starts nothing and calls no onFinish.
	/// </summary>
	private MoveSimulator CreateSimulatorForMove(Move move)
	{
		switch (move.MoveId)
		{
            case MoveType.Drive:
                return new DriveSimulator();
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
				return new ShotSimulator();
            case MoveType.ChangePlayer:
                return new ChangePlayerSimulator();
            case MoveType.Wait:
                return new WaitSimulator();
            case MoveType.BuyFuel:
                return new BuyFuelSimulator();
            case MoveType.TutorialBegin:
                return new TutorialBeginSimulator();
            case MoveType.TutorialScale:
                return new TutorialScaleSimulator();
            case MoveType.TutorialMove:
                return new TutorialMoveSimulator();
            case MoveType.TutorialShop:
                return new TutorialShopSimulator();
            case MoveType.TutorialShot:
                return new TutorialShotSimulator();
            case MoveType.TutorialSpecialWeapons:
                return new TutorialSpecialWeaponsSimulator();
            default:
                return null;
		}
	}

	private void AddListeners()
	{
		foreach (DataProvider provider in dataProviders)
		{
			provider.OnMoveHandler += OnMoveHandler;
		}
	}

	private void RemoveListeners()
	{
		foreach (DataProvider provider in dataProviders)
		{
			provider.OnMoveHandler -= OnMoveHandler;
		}
	}
    
    private void SetIndependentObjects(Move move, SetIndependentObjectsFinish onFinish)
    {
        onFinish();
    }

	/// <summary>
	/// Reports currentMove, the move last started, then unlocks and looks for the next move.
	/// </summary>
	private void OnMoveSimulationFinish(bool successed)
	{
		if (OnMoveFinished != null)
			OnMoveFinished(currentMove, true);
		
		simulatorLock = false;
		StartSimulation();
	}
	
	private void OnMoveHandler()
	{
		// A signal that arrives while a move is running is not queued here; the next move is
		// picked up when the current one finishes.
		if (!simulatorLock)
		{
			StartSimulation();
		}
	}
}
