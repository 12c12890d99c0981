/*
 * Runs a turn handover as a chain of camera moves, animations and GUI windows, where each step
 * starts from the previous step's callback. ProcessMove stores the move and the finish callback in
 * fields, because later handlers, not ProcessMove itself, decide when onFinish is called. A normal
 * handover may swap tank models, reloads the gameplay balance, refuels the incoming tank, zooms
 * in, shows the turn text and zooms out before Finish reports success. When a target life has
 * reached zero, or on a non-initial change to the enemy, destruction, end-of-battle, summary,
 * level-up or final screens run first, then the map restarts or the menu scene loads.
 */
using System;
using UnityEngine;

public class ChangePlayerSimulator : MoveSimulator
{
	/// <summary>
	/// Both fields outlive ProcessMove: Finish invokes onFinish, and the event handlers read the
	/// move later.
	/// </summary>
	private MoveSimulationFinish onFinish;
	
	private ChangePlayer move;
	
	public ChangePlayerSimulator ()
	{
	}

	public override void ProcessMove (Move move, MoveSimulationFinish onFinish)
	{
		// Expects a ChangePlayer move; any other Move type leaves this field null.
		this.move = move as ChangePlayer;
		this.onFinish = onFinish;
		
		// Input stays off for the whole handover; in this class only Finish or RestartGame turn it
		// back on.
		UserInput.Instance.IsEnabled = false;
		
		Map.Instance.SetCurrentPlayer(this.move.ChangeToPlayer);
		
		// An initial change skips the game-over branch even if a life is already at zero. This
		// branch returns without calling onFinish; the destruction animation's callback continues
		// the flow.
		if ( (CheckVictory() || CheckDefeat()) && !this.move.IsInitialChange )
		{
			DestroyTank();
			
			// The sliders stop reacting during the end sequence; SetCameraToSeeEverything enables
			// them again for a later non-initial player turn.
			MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].ResponseForEvents = false;
			MainMenuManager.Instance.Menus["GameGui"].Elements["BottomSlider"].ResponseForEvents = false;

			return;
		}
		
		GameGui.Instance.CurrentMode = GameGui.Mode.Moving;
		
		if(Map.Instance.CurrentTank == Map.Instance.PlayerTank)
		{	
			// One second later the mode window and weapon panel appear; the tap-to-arm hint is
			// shown only once the weapon panel's Show calls back.
			Scheduler.Instance.AddTask (1f, delegate()
					{
										GameGui.Instance.Windows.SetModeWindowVisible(true);
										GameGui.Instance.Weapons2.Show(delegate()
											{
												GameGui.Instance.Weapons2.Refresh();
																																	
												GameGui.Instance.Windows.SetModeWindowVisible(true);
												
												GameGui.Instance.Finger.IsTapToArmFingerAvaliable = true;
												GameGui.Instance.Finger.ShowTapToArmFinger();
											});
					});
		}
		else
		{ // don't show stuff if change to enemy to speedup
			// On a non-initial change to the enemy, the bars and the mode window are hidden at
			// once, with no fade.
			if (!this.move.IsInitialChange)
			{
				GameGui.Instance.playerBars.SetVisible(false);
				GameGui.Instance.enemyBars.SetVisible(false);
				GameGui.Instance.Windows.SetModeWindowVisibleImmediately(false);
			}
		}
		
		
		// Initial changes and player turns go straight into the handover; a non-initial change to
		// the enemy first runs the summary sequence in the else branch.
		if(this.move.IsInitialChange || Map.Instance.CurrentTank == Map.Instance.PlayerTank)
		{			
			if(Map.Instance.CurrentTank == Map.Instance.PlayerTank)
			{
				// Tank models are swapped only at the start of a player turn, for any side whose
				// tank id differs from the tank its owner has chosen.
				if(Map.Instance.PlayerTank.TankId!=CurrentPlayer.ChoosenTank)
				{
					Map.Instance.PlayerTank.ChangeAnimationImmediately(TankAnimationType.None);
					SwitchTankToCurrent(Map.Instance.PlayerTank,CurrentPlayer.ChoosenTank);
				}
				
				if(Map.Instance.EnemyTank.TankId!=GameManager.CurrentEnemy.ChoosenTank)
				{
					Map.Instance.EnemyTank.ChangeAnimationImmediately(TankAnimationType.None);
					SwitchTankToCurrent(Map.Instance.EnemyTank,GameManager.CurrentEnemy.ChoosenTank);
				}
			}
			
			DoChangePlayer();
		}

        else
		{
			// The camera target sits 1.5 tank heights above the surface at the player tank's
			// angle; for example, radius 10 and tank height 1 give distance 11.5. Lerp factor 0.01
			// keeps the size just above MinCameraSize.
			Complex cameraPosition = Complex.FromPolar(Map.Instance.Planet.Radius + Balance.CurrentBalance.TankHeight * 1.5f, Map.Instance.PlayerTank.Position);
			
			float cameraAngle = Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle();

			float cameraSize = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.01f);

			GameCamera.Instance.SetCamera(cameraPosition, cameraAngle, cameraSize, OnSummaryZoomAnimationFinished);
		}
	}

    private void OnTankDestructionFinished()
	{
		ShowEndOfBattle();
	}

	private void OnSummaryZoomAnimationFinished()
	{
		Map.Instance.DecreaseFireLife();
		// On a rank-up the level-up window opens first and its close handler opens the summary;
		// otherwise the summary opens directly.
		bool levelUp = WillRankUp();
		if (levelUp)
		{
			((LevelUp)MainMenuManager.Instance.Menus["LevelUp"].EventCallback).OnLevelUpClosed += OnLevelUpClosed;
			
			GameGui.Instance.Windows.ShowLevelUp(true);
			SoundManager.Instance.PlaySound("RankUp");
		}
		else
		{
			((Summary)MainMenuManager.Instance.Menus["Summary"].EventCallback).OnSummaryClosed += OnSummaryClosed;
			
			GameGui.Instance.Windows.ShowSummary(true);
		}
	}

    private bool WillRankUp()
    {
        // Offline games never report a rank-up. The rank at the current experience is compared
        // with the rank after adding one round's experience, and a rise also sets the summary
        // share state to RANK.
        if (!OfflineMode.IsOffline)
        {
            int currentRank = GameHelper.GetRank(CurrentPlayer.Experience);
            int newRank = GameHelper.GetRank(CurrentPlayer.Experience + Balance.CurrentEconomicBalance.ExperiencePerRound);
            if (currentRank < newRank)
            {
                Summary.ChangeShareState(ShareState.RANK);
                return true;
            }
        }
		
		return false;
    }

	private void OnFinalScreenZoomAnimationFinished()
	{
		((FinalScreen)MainMenuManager.Instance.Menus["FinalScreen"].EventCallback).OnFinalScreenClosed += OnFinalScreenClosed;
		
		// The close handler is subscribed before the window is shown, so it is in place before the
		// window can close.
		GameGui.Instance.Windows.ShowFinalScreen(true);
	}
	
	private void OnEndOfBattleTransparentGrowFinished()
	{
		((EndOfBattle)MainMenuManager.Instance.Menus["EndOfBattle"].EventCallback).OnEndOfBattleClosed 
			+= OnEndOfBattleClosed;
		((EndOfBattle)MainMenuManager.Instance.Menus["EndOfBattle"].EventCallback).ApplyState(CheckVictory());
		
		// The victory result is passed to the window before it is shown.
		GameGui.Instance.Windows.ShowEndOfRound(true);
	}

	private void CreateIndependentObject()
	{
		// Nothing spawns while any independent object is already on the map.
		if (Map.Instance.GetAllIndependentObjects().Length > 0)
			return;
		
		// Random.value lies in [0,1], so with probability 0.3 a spawn happens only for values up
		// to 0.3, about 30% of calls.
		if (UnityEngine.Random.value > Balance.CurrentBalance.IndependentObjectProbability)
			return;
		
		IndependentObjectData data = null;
		
		// Money or life is chosen with even odds.
		if (UnityEngine.Random.value > 0.5f) {
			data = new IndependentMoneyData();
		} 
		else {
			data = new IndependentLifeData();
		}
		
		// The object is placed a quarter turn ahead of the player tank; for example, angle 0 gives
		// π/2, passed through CircleHelper.ToBaseAngle.
		data.Position = CircleHelper.ToBaseAngle(Map.Instance.PlayerTank.Position + Mathf.PI/2);
		data.Velocity = Balance.CurrentBalance.IndependentObjectVelocity;
				
		IndependentObject independentObject = data.ToObject() as IndependentObject;
					
		Map.Instance.AddIndependentObject(independentObject);
	}

	#region Events

	private void OnLevelUpClosed()
	{
		((LevelUp)MainMenuManager.Instance.Menus["LevelUp"].EventCallback).OnLevelUpClosed -= OnLevelUpClosed;
		
		GameGui.Instance.Windows.ShowLevelUp(false);
		
		((Summary)MainMenuManager.Instance.Menus["Summary"].EventCallback).OnSummaryClosed += OnSummaryClosed;
		
		GameGui.Instance.Windows.ShowSummary(true);
	}
	
	private void OnSummaryClosed()
	{
		((Summary)MainMenuManager.Instance.Menus["Summary"].EventCallback).OnSummaryClosed -= OnSummaryClosed;

		GameGui.Instance.Windows.ShowSummary(false);

		// The final-screen shot sits higher, 2.2 tank heights above the surface, with Lerp factor
		// 0.06.
		Complex cameraPosition = Complex.FromPolar(Map.Instance.Planet.Radius + Balance.CurrentBalance.TankHeight * 2.2f, Map.Instance.PlayerTank.Position);
		
		float cameraAngle = Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle();
		
		float cameraSize = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.06f);

		GameCamera.Instance.SetCamera(cameraPosition, cameraAngle, cameraSize, 10f, 10f, 1f, OnFinalScreenZoomAnimationFinished);
	}

	private void OnFinalScreenClosed()
	{
		((FinalScreen)MainMenuManager.Instance.Menus["FinalScreen"].EventCallback).OnFinalScreenClosed -= OnFinalScreenClosed;
		
		GameGui.Instance.Windows.ShowFinalScreen(false);

		// Play continues when the move hands control to the player or OfflineMode.OnlyGame is set;
		// otherwise the menu scene loads behind a loading screen, which is hidden when the load
		// calls back.
		if (move.ChangeToPlayer || OfflineMode.OnlyGame)
		{
			// A finished battle resets the map first, and DoChangePlayer still runs afterwards on
			// the fresh map.
			if (CheckVictory() || CheckDefeat())
			{
				RestartGame();
			}

			DoChangePlayer ();
		}
		else
		{
			Loading.Instance.Show(TankLoading.SceneLoading, 1, LanguageManager.Instance.Text[278]);
			
			SceneManager.Instance.LoadSceneAsync("MenuScene", delegate(Scene oldScene, Scene newScene) 
			{
				Loading.Instance.Hide(TankLoading.SceneLoading);
			});
		}
	}
	
	private void OnEndOfBattleClosed()
	{
		((EndOfBattle)MainMenuManager.Instance.Menus["EndOfBattle"].EventCallback).OnEndOfBattleClosed -= OnEndOfBattleClosed;
		
		GameGui.Instance.Windows.ShowEndOfRound(false);

		// If the enemy holds the turn, the summary zoom follows; otherwise the map restarts at
		// once and the next handover begins.
		if(Map.Instance.CurrentTank == Map.Instance.EnemyTank)
		{
			Complex cameraPosition = Complex.FromPolar(Map.Instance.Planet.Radius + Balance.CurrentBalance.TankHeight * 1.5f, Map.Instance.PlayerTank.Position);
			
			float cameraAngle = Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle();
			
			float cameraSize = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.01f);

			GameCamera.Instance.SetCamera(cameraPosition, cameraAngle, cameraSize, 4f, 4f, 1f, OnSummaryZoomAnimationFinished);
		}
		else
		{
			RestartGame();
            
            DoChangePlayer ();
		}
	}
	#endregion
	
	private void DestroyTank()
	{
		SoundManager.Instance.PlaySound("FinalBoom");
		
		GameObject tankDestructionPrefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/TankDestroyed");
		
		GameObject tankDestruction = UnityEngine.Object.Instantiate(tankDestructionPrefab) as GameObject;
		
		// When both lives are at zero, victory wins the check, so the enemy tank is the one
		// destroyed.
		Tank tank = CheckVictory() ? Map.Instance.EnemyTank : Map.Instance.PlayerTank;
		
		TankDestroyed tankDestroyed = tankDestruction.GetComponent<TankDestroyed>();
		
		// The destruction animation's callback leads to ShowEndOfBattle; the effect object is
		// parented to the map transform.
		tankDestroyed.RunDestructionAnimation(tank,OnTankDestructionFinished);
		
		tankDestroyed.transform.parent = Map.Instance.transform;

        ((ParticleEmitter)tank.transform.FindChild("Smoke").gameObject.GetComponent("EllipsoidParticleEmitter")).emit = false;

        // Smoke emission stops on the destroyed tank; the SmokeSpecial child may be absent, so it
        // is checked for null first.
        if (tank.transform.FindChild("Body2/SmokeSpecial") != null)
            ((ParticleEmitter)tank.transform.FindChild("Body2/SmokeSpecial").gameObject.GetComponent("EllipsoidParticleEmitter")).emit = false;
	}

	private void ShowEndOfBattle()
	{
		// The camera moves close, half a tank height above the surface, with no callback; the
		// end-of-round window instead waits for the map's end-of-battle effect to finish growing.
		Complex cameraPosition = Complex.FromPolar(Map.Instance.Planet.Radius + Balance.CurrentBalance.TankHeight * 0.5f, Map.Instance.PlayerTank.Position);
		
		float cameraAngle = Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle();
		
		float cameraSize = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.01f);
		
		GameCamera.Instance.SetCamera(cameraPosition, cameraAngle, cameraSize, 6f, 6f, 6f, null);

		Map.Instance.ShowEndOfBattle(CheckVictory(), OnEndOfBattleTransparentGrowFinished);
	}
	
	private void DoChangePlayer()
	{
		// The balance must load before refuelling, because the fuel amount reads
		// Balance.CurrentBalance inside the callback. A player turn loads the current server
		// version and records it on the enemy's game; an enemy turn loads the version stored on
		// that game.
		if(move.ChangeToPlayer)
		{
            Balance.LoadGameplayBalance(SFSAPIBalance.CurrentGameplayBalanceVersion, delegate() {
                GameManager.CurrentEnemy.Game.CurrentBalance = Balance.CurrentBalance.Version;
                Map.Instance.PlayerTank.SetFuelImmediately(Balance.CurrentBalance.InitialTankFuel + Map.Instance.PlayerTank.FuelModifier);
                ChangeTankToPlayer();
            });
		}
		else
		{
            Balance.LoadGameplayBalance(GameManager.CurrentEnemy.Game.CurrentBalance, delegate() {
                Map.Instance.EnemyTank.SetFuelImmediately(Balance.CurrentBalance.InitialTankFuel + Map.Instance.EnemyTank.FuelModifier);
                ChangeTankToEnemy();
            });
		}
	}
	
	private void ChangeTankToEnemy()
	{
		// Enemy turn: zoom out first (with no animation on an initial change), then focus on the
		// tank.
		SetCameraToSeeEverything(true, () => {
			FocusOnCurrentTank();
		});
	}

	private bool CheckVictory()
	{
        // A target life of exactly zero counts as a win.
        return Map.Instance.EnemyTank.TargetLife <= 0 ? true : false;
	}

	private bool CheckDefeat()
	{
	    return Map.Instance.PlayerTank.TargetLife <= 0 ? true : false;
	}
	
	private void RestartGame()
	{
		GameObject prefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Gameplay/Map");
		
		SceneManager.Instance.ReplaceObject(prefab);

		TransformManager.Instance.RemoveAllTransforms ();
		// Clearing the scheduler drops pending delayed tasks, such as the one-second GUI reveal,
		// so they do not run against the new map.
		Scheduler.Instance.Clear ();

		Map.Instance.CreateMap();
		
		UserInput.Instance.IsEnabled = true;
		GameGui.Instance.Weapons2.Show(null);
		GameGui.Instance.Windows.SetModeWindowVisibleImmediately(true);
			
		GameGui.Instance.playerBars.SetVisible(true);
		GameGui.Instance.enemyBars.SetVisible(true);
	}
	
	private void SetCameraToSeeEverything(bool allowImmediateSet, ActionDelegate onFinish)
	{
		Complex position = Complex.Zero;
		float cameraAngle = Map.Instance.CurrentTank.Position - GameCamera.Instance.GetUpAngle();
		// The default framing looks at the origin with Lerp factor 0.67, a wide view.
		float cameraSize = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.67f);

		// Only an initial change with allowImmediateSet jumps without animation and calls onFinish
		// synchronously.
		if(move.IsInitialChange && allowImmediateSet)
		{
			GameCamera.Instance.SetCameraImmediately(position, cameraAngle, cameraSize);
			
			if (onFinish != null)
				onFinish();
		}
		else
		{
		
			if (!move.IsInitialChange && Map.Instance.CurrentTank == Map.Instance.PlayerTank)
			{
				MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].ResponseForEvents = true;
				MainMenuManager.Instance.Menus["GameGui"].Elements["BottomSlider"].ResponseForEvents = true;
			}

			// Player turns centre on the tank's aim centre with a tighter size instead, factor
			// 0.4.
			if(Map.Instance.CurrentTank == Map.Instance.PlayerTank)
			{
				position = Complex.FromCartesian(Map.Instance.CurrentTank.GetAimCenter() * 1f);
				cameraSize = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.4f);
			}

			GameCamera.Instance.SetCamera(position, cameraAngle, cameraSize, () =>
			{
					if (onFinish != null)
						onFinish();
			});
		}
	}

	private void FocusOnCurrentTank()
	{
		Complex position = Complex.FromCartesian(Map.Instance.CurrentTank.GetAimCenter());
		float cameraAngle = Map.Instance.CurrentTank.Position - GameCamera.Instance.GetUpAngle();
		// Factor 0 gives exactly MinCameraSize, the closest zoom.
		float cameraSize = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.0f);
		
		// The nested callbacks order the turn start: zoom in, possibly spawn an independent object
		// on player turns, show the turn text, zoom out with animation, then Finish and enable
		// both sliders.
		GameCamera.Instance.SetCamera(position, cameraAngle, cameraSize, delegate {
			if (move.ChangeToPlayer)
				CreateIndependentObject();
			
			GameGui.Instance.Texts.ShowTurnText(move.ChangeToPlayer, delegate {
				SetCameraToSeeEverything(false, delegate {
					Finish();
					GameGui.Instance.SetSliders(true, true);
				});
			});
		});
	}
	
	private void ChangeTankToPlayer()
	{
		FocusOnCurrentTank();
	}

	private void Finish()
	{
		// Input stays disabled after an initial change and is enabled for regular turns.
		UserInput.Instance.IsEnabled = !move.IsInitialChange;

		if (onFinish != null)
			onFinish(true);
	}

	private void SwitchTankToCurrent(Tank oldTank, TankType newTankId)
	{
		// These flags record which Map references point at the old tank, so the same roles pass to
		// the new one.
		bool isCurrentTank = false;
		if(Map.Instance.CurrentTank == oldTank)
		{
			isCurrentTank = true;
		}

		bool isPlayerTank = false;
		if(Map.Instance.PlayerTank == oldTank)
		{
			isPlayerTank = true;
			// Bar position updates pause for the side being swapped and resume after the reveal
			// animation.
			GameGui.Instance.playerBars.PausePositionUpdating(true);
		}
		else
			GameGui.Instance.enemyBars.PausePositionUpdating(true);
		
		oldTank.RunHideWorldObjectAnimation(2.5f, 0.7f, () =>
		                                    {
				GameObject oldTankGameObject= oldTank.gameObject;
				
				// The prefab path is built from the tank id's string form.
				GameObject newTankPrefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/WorldObjects/" + newTankId);
				
				GameObject newTankGameObject = UnityEngine.Object.Instantiate(newTankPrefab) as GameObject;
				newTankGameObject.transform.parent = Map.Instance.transform;

				
				Tank newTank = newTankGameObject.GetComponent<Tank>();
				newTank.TankId = newTankId;
				newTank.AfterCreate();
				// The new tank copies the old tank's position, life and barrel angle. It starts at
				// offset -2.5, and its reveal runs with -2.5, the opposite sign of the old tank's
				// hide.
				newTank.MoveToPositionImmediately(oldTank.Position, -2.5f);
				newTank.SetLifeImmediately(oldTank.Life);
				newTank.SmokeAnimation();
				newTank.MoveBarrel(oldTank.GetBarrelLocalAngle());

				Map.Instance.AddWorldObject(newTank);
				
				if(isCurrentTank)
				{	
					Map.Instance.CurrentTank = newTank;
				}
				
				if(isPlayerTank)
				{	
					Map.Instance.PlayerTank = newTank;
				}
				else
					Map.Instance.EnemyTank = newTank;
				
				// The old tank leaves the map's world objects before its GameObject is destroyed.
				Map.Instance.RemoveWorldObject(oldTankGameObject.GetComponent<Tank>());
				UnityEngine.Object.DestroyImmediate(oldTankGameObject);
				

				
				newTank.RunHideWorldObjectAnimation(-2.5f, 0.7f, () => {
						// Snapping the offset to 0 leaves the tank exactly at its position once
						// the reveal ends.
						newTank.MoveToPositionImmediately(newTank.Position, 0);
						if(isPlayerTank)
							GameGui.Instance.playerBars.PausePositionUpdating(false);
						else
							GameGui.Instance.enemyBars.PausePositionUpdating(false);
					});
	});
	}
}
