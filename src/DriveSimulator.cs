/*
 * Plays back a drive move as an animation on the circular planet, taking the current tank to the
 * drive's end position while using up the fuel difference on screen. ProcessMove stores the move,
 * and ProcessDrive works out the fuel and life to consume; after that, the phases run as a chain
 * of movement completion callbacks. When life must drop, the tank first drives to a fire and takes
 * the life change there; it then drives to the target and, if fuel remains, makes out-and-back
 * trips beside it. Each leg subtracts its distance times FuelBurning from the shared fuelToBurn
 * field, and FinishDrive ends each path by stopping the sound and notifying the listener.
 */
using System;
using System.Linq;

using UnityEngine;

public class DriveSimulator : MoveSimulator
{
	private Drive drive;
	private MoveSimulationFinish onDriveFinish;

	/// <summary>
	/// Fuel the animation must still use up. It starts as current fuel minus the drive's fuel, each
	/// leg subtracts its distance times FuelBurning, and the chain ends once it is 0.001 or less.
	/// </summary>
	private float fuelToBurn;
	/// <summary>
	/// Difference between the tank's target life and the drive's life; only its size is checked, to
	/// choose whether the fire detour runs.
	/// </summary>
	private float lifeToLost;
	private float initLife;

	/// <summary>
	/// Casts the move to Drive, so any other Move type throws InvalidCastException here.
	/// </summary>
	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
		drive = (Drive)move;
		ProcessDrive();
		onDriveFinish += onFinish;
	}

	/// <summary>
	/// For the enemy tank, position and life are first set to the exact drive values, so the end
	/// state matches the move whatever the animated legs produced. The GUI, idle animation and
	/// engine sound are then stopped before the listener hears of completion.
	/// </summary>
	private void FinishDrive()
	{
		if (Map.Instance.CurrentTank == Map.Instance.EnemyTank)
		{
			AccurateTankPropertiesAfterDrive();
		}

		GameGui.Instance.NotifyTrankStopDriving();
		Map.Instance.CurrentTank.ChangeAnimationImmediately(TankAnimationType.Idle);
		SoundManager.Instance.StopSound("EngineLoop", 1f);
		NotifyListener();
	}
		
	#region before drive animation

	/// <summary>
	/// Reads the tank's state before anything moves; every later phase works from the fields set
	/// here.
	/// </summary>
	private void ProcessDrive()
	{
		fuelToBurn = Map.Instance.CurrentTank.Fuel - drive.Fuel;
		lifeToLost = Map.Instance.CurrentTank.TargetLife - drive.Life;
		initLife = Map.Instance.CurrentTank.TargetLife;

		// The engine sound started here is stopped in FinishDrive.
		SoundManager.Instance.PlaySound("EngineLoop", 1f, 0.3f, true);

		// For the enemy tank only, MinFuel and MinLife hold the drive's end values during the
		// drive; AccurateTankPropertiesAfterDrive resets both to 0.
		if (Map.Instance.CurrentTank == Map.Instance.EnemyTank)
		{
			Map.Instance.CurrentTank.MinFuel = drive.Fuel;
			Map.Instance.CurrentTank.MinLife = drive.Life;
		}

		GameGui.Instance.NotifyTankStartDriving();

		// A life change under 0.001 in size counts as none, so the tank drives straight to the
		// target; otherwise it first detours through a fire.
		if (Mathf.Abs(lifeToLost) < 0.001f)
		{
			DoInitPhaseWithoutLostLife();
		}
		else
		{
			DoInitPhaseWithLostLife();
		}
	}

	private void DoInitPhaseWithoutLostLife()
	{
		// Fires count as obstacles when picking this route, unlike in the fire detour.
		RotateDirection dir = GetPossibleDirection(Map.Instance.CurrentTank.Position, drive.Position, true);

		float dFuel = fuelToBurn / Balance.CurrentBalance.FuelBurning;
		float distanceBetweenInitAndTarget = CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, drive.Position, dir);
		float angularVelocity = CircleHelper.ToAngularUnit(Balance.CurrentBalance.TankVelocity, Map.Instance.Planet.Radius);
		MoveTankToPosition(drive.Position, dir, angularVelocity, worldObject =>
		{
			// Example: with fuelToBurn 1.0, FuelBurning 2 and a leg of 0.3, 0.4 is left, so the
			// adjust phase runs to burn the rest.
			this.fuelToBurn -= distanceBetweenInitAndTarget * Balance.CurrentBalance.FuelBurning;

			if (this.fuelToBurn <= 0.001f)
			{
				FinishDrive();
			}
			else
			{
				DoAdjustPhaseWithoutLostLife();
			}
		});
	}

	/// <summary>
	/// Uses up leftover fuel by driving toward the side with more free room and returning to the
	/// target. Each out-and-back trip costs twice the shift in fuel, and the phase repeats until
	/// under 0.001 remains or no room is left for a shift.
	/// </summary>
	private void DoAdjustPhaseWithoutLostLife()
	{
		// Distance the leftover fuel can pay for; fuelToBurn 0.4 with FuelBurning 2 gives 0.2.
		float fuel = fuelToBurn / Balance.CurrentBalance.FuelBurning;
		float leftDistanceToObstacle = GetDistanceToNearestObstacle(RotateDirection.Clockwise, true);
		float rightDistanceToObstacle = GetDistanceToNearestObstacle(RotateDirection.Counterclockwise, true);
		float angularVelocity = CircleHelper.ToAngularUnit(Balance.CurrentBalance.TankVelocity, Map.Instance.Planet.Radius);

		float dist;
		RotateDirection dir, opDir;

		float initialShift;
		float targetPosition;

		// Ties go to the counterclockwise side.
		if (leftDistanceToObstacle > rightDistanceToObstacle)
		{
			dist = leftDistanceToObstacle;
			dir = RotateDirection.Clockwise;
			opDir = RotateDirection.Counterclockwise;
			// The shift stays 0.1 short of the obstacle and is at most half the payable distance,
			// because it is driven out and back. Continuing the example: 0.2 payable and 0.5 of
			// room give min(0.4, 0.1) = 0.1, and the 0.2 round trip costs 0.4, so the drive
			// finishes.
			initialShift = Mathf.Min(dist - 0.1f, 0.5f * fuel);
			// A clockwise shift subtracts from the position; the counterclockwise branch below
			// adds it.
			targetPosition = CircleHelper.ToBaseAngle(Map.Instance.CurrentTank.Position - initialShift);
		}
		else
		{
			dist = rightDistanceToObstacle;
			dir = RotateDirection.Counterclockwise;
			opDir = RotateDirection.Clockwise;
			initialShift = Mathf.Min(dist - 0.1f, 0.5f * fuel);
			targetPosition = CircleHelper.ToBaseAngle(Map.Instance.CurrentTank.Position + initialShift);
		}

		// With obstacles within 0.1 on both sides there is no room to burn the leftover fuel.
		if (initialShift <= 0)
		{
			FinishDrive();
			return;
		}

		MoveTankToPosition(targetPosition, dir, angularVelocity, worldObject =>
		{
			MoveTankToPosition(drive.Position, opDir, angularVelocity, worldObject2 =>
			{
				this.fuelToBurn -= (2 * initialShift) * Balance.CurrentBalance.FuelBurning;

				if (this.fuelToBurn <= 0.001f)
				{
					FinishDrive();
				}
				else
				{
					DoAdjustPhaseWithoutLostLife();
				}
			});
		});
	}

	private float GetDistanceToNearestObstacle(RotateDirection dir, bool treatFireAsObstacle)
	{
		WorldObject nearestObstacle = GetNearestObstacle(dir, treatFireAsObstacle);
		return CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, nearestObstacle.Position, dir);
	}

	private WorldObject GetNearestObstacle(RotateDirection dir, bool treatFireAsObstacle)
	{
		WorldObject nearestObstacle = null;
		// A full turn (2π) is the starting bound, so any qualifying object closer than that
		// replaces it; if nothing qualifies the result stays null.
		float nearestDistance = Mathf.PI * 2.0f;
		foreach (WorldObject worldObject in Map.Instance.GetAllWorldObjects())
		{
			// Skips the tank itself, mines, objects without an enabled collider and, unless
			// treatFireAsObstacle is set, fires.
			if (worldObject == Map.Instance.CurrentTank ||
				(!treatFireAsObstacle && worldObject is Fire) ||
				!IsColliderEnabled(worldObject) ||
				worldObject is Mine)
			{
				continue;
			}

			float objDist = CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, worldObject.Position, dir);
			if (objDist < nearestDistance)
			{
				nearestDistance = objDist;
				nearestObstacle = worldObject;
			}
		}

		return nearestObstacle;
	}

	/// <summary>
	/// Another way to burn fuel: drives a random 50% to 90% of the way to the target, drives back
	/// part way to use spare fuel, and repeats until the remaining fuel covers only the last
	/// stretch.
	/// </summary>
	private void DoStepDriveWithoutLost()
	{
		RotateDirection dir = GetPossibleDirection(Map.Instance.CurrentTank.Position, drive.Position, false);
		// Flips between the enum's values 0 and 1 to get the opposite direction.
		RotateDirection opDir = (RotateDirection)(((int)dir == 0) ? 1 : 0);

		float distance = CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, drive.Position, dir);
		float neededFuel = distance * Balance.CurrentBalance.FuelBurning;
		float distanceToMoveThisStep = 0;
		bool shouldEnd = false;

		// The tank advances only part way when reaching the target would still leave more than
		// 0.001 fuel; otherwise it drives the full distance and the chain ends.
		if (fuelToBurn - neededFuel > 0.001f)
		{
			distanceToMoveThisStep = UnityEngine.Random.Range(0.5f * distance, 0.9f * distance);
			fuelToBurn -= distanceToMoveThisStep * Balance.CurrentBalance.FuelBurning;
		}
		else
		{
			distanceToMoveThisStep = distance;
			shouldEnd = true;
		}

		float shift = (dir == RotateDirection.Counterclockwise) ? -distanceToMoveThisStep : distanceToMoveThisStep;
		float targetPosition = Map.Instance.CurrentTank.Position + shift;
		float angularVelocity = CircleHelper.ToAngularUnit(Balance.CurrentBalance.TankVelocity, Map.Instance.Planet.Radius);

		MoveTankToPosition(targetPosition, dir, angularVelocity, worldObject =>
		{
			if (!shouldEnd)
			{
				// not execute if went to the target and jumps back

				// goto target
				distance = CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, drive.Position, dir);
				neededFuel = distance * Balance.CurrentBalance.FuelBurning;

				// jump back
				float spareFuel = (fuelToBurn - neededFuel);
				// Only half the spare fuel's distance is used because the jump back must be driven
				// forward again; the next call pays for that return through its neededFuel.
				// Example: spare fuel 0.4 with FuelBurning 2 allows 0.1, capped at the step just
				// taken.
				float jumpBackDistance = Mathf.Min(0.5f * spareFuel / Balance.CurrentBalance.FuelBurning, distanceToMoveThisStep);
				fuelToBurn -= jumpBackDistance * Balance.CurrentBalance.FuelBurning;

				// Moves against the sign of shift, back the way the tank came.
				targetPosition = Map.Instance.CurrentTank.Position - Mathf.Sign(shift) * jumpBackDistance;
				MoveTankToPosition(targetPosition, opDir, angularVelocity, worldObject2 =>
				{
					DoStepDriveWithoutLost();
				});
			}
			else
			{
				FinishDrive();
			}
		});
	}

	/// <summary>
	/// Detour used when life changes: the tank drives to a fire, takes the life change there, then
	/// carries on to the target from the fire's position.
	/// </summary>
	private void DoInitPhaseWithLostLife()
	{
		Fire targetFire;
		RotateDirection dirToFire;
		GetTargetFire(Map.Instance.CurrentTank.Position, drive.Position, out targetFire, out dirToFire);

		// burn up fuel to get target fire
		fuelToBurn -= CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, targetFire.Position, dirToFire) * Balance.CurrentBalance.FuelBurning;
		Debug.Log("tankpos = " + Map.Instance.CurrentTank.Position + ", firepos = " + targetFire.Position + ", dir = " + dirToFire);

		float angularVelocity = CircleHelper.ToAngularUnit(Balance.CurrentBalance.TankVelocity, Map.Instance.Planet.Radius);
		MoveTankToPosition(targetFire.Position, dirToFire, angularVelocity, worldObject =>
		{
			Map.Instance.CurrentTank.SetLife(drive.Life, Balance.CurrentBalance.InitialTankLife, worldObject2 =>
			{
				// set life after perform fire animation
				Map.Instance.CurrentTank.SetLifeImmediately(drive.Life);
				// The leg from the fire to the target, and any leftover-fuel trips, use the fuel
				// left after the detour.
				DoInitPhaseWithoutLostLife();
			});
		});
	}

	/// <summary>
	/// Prefers the farthest fire lying on the route to the target. Otherwise it takes the nearest
	/// fire reachable in either direction, and as a last resort the first fire found in the scene.
	/// </summary>
	private void GetTargetFire(float initPosition, float targetPosition, out Fire targetFire, out RotateDirection dirToFire)
	{
		RotateDirection targetDirection = GetPossibleDirection(initPosition, targetPosition, false);

		Fire[] allFiresBetween = GetAllFiresBetween(initPosition, targetPosition, targetDirection);
		if (allFiresBetween.Length > 0)
		{
			// target fire is between init and target
			targetFire = GetFarestFire(allFiresBetween, initPosition, targetDirection);
		}
		else
		{
			// target fire is in opposite position to target
			dirToFire = (RotateDirection)(((int)targetDirection == 0) ? 1 : 0);

			Fire[] allFiresNears = GetAllPossibleFires(initPosition);
			targetFire = GetNearestFire(allFiresNears, initPosition);
			if (targetFire == null)
			{
				targetFire = GetAllFires().First();
			}
		}

		// The direction returned is always recomputed here with fires ignored, whichever branch
		// chose the fire.
		dirToFire = GetPossibleDirection(initPosition, targetFire.Position,false);
	}

	#endregion

	#region after drive step

	/// <summary>
	/// Used only for the enemy tank: clears the MinFuel and MinLife set in ProcessDrive and places
	/// the tank at the exact drive position and life.
	/// </summary>
	private void AccurateTankPropertiesAfterDrive()
	{
		Map.Instance.CurrentTank.MinFuel = 0.0f;
		Map.Instance.CurrentTank.MinLife = 0.0f;
		Map.Instance.CurrentTank.MoveToPositionImmediately(drive.Position);
		Map.Instance.CurrentTank.SetLifeImmediately(drive.Life);
	}

	#endregion

	#region pomocnicze

	private Fire[] GetAllFires()
	{
		// Searches the scene with FindObjectsOfType rather than the map's world object list used
		// elsewhere.
		return UnityEngine.Object.FindObjectsOfType(typeof(Fire)) as Fire[];
	}

	private Fire[] GetAllPossibleFires(float initPosition)
	{
		Fire[] allFires = GetAllFires();
		var res = new System.Collections.Generic.List<Fire>();
		foreach (Fire fire in allFires)
		{
			// A fire qualifies when either direction to it is clear of non-fire obstacles.
			if (IsMovePossible(initPosition, fire.Position, false))
			{
				res.Add(fire);
			}
		}

		return res.ToArray();
	}

	private Fire[] GetAllFiresBetween(float start, float end, RotateDirection dir)
	{
		Fire[] allFires = GetAllFires();
		var res = new System.Collections.Generic.List<Fire>();
		foreach (Fire fire in allFires)
		{
			if (CircleHelper.IsBetween(fire.Position, start, end, dir))
			{
				res.Add(fire);
			}
		}

		return res.ToArray();
	}

	private Fire GetNearestFire(Fire[] fires, float position)
	{
		// Both directions to each fire are tried, each only if that arc is clear; because of <=, a
		// later fire at an equal distance replaces an earlier one. With no reachable fire the
		// result is null.
		float minDist = Mathf.PI * 2.0f;
		Fire resFire = null;
		foreach (Fire fire in fires)
		{
			float dist = CircleHelper.GetDistance(position, fire.Position, RotateDirection.Clockwise);
			if ((dist <= minDist) && IsMovePossible(position, fire.Position, RotateDirection.Clockwise, false))
			{
				minDist = dist;
				resFire = fire;
			}
			
			dist = CircleHelper.GetDistance(position, fire.Position, RotateDirection.Counterclockwise);
			if ((dist <= minDist) && IsMovePossible(position, fire.Position, RotateDirection.Counterclockwise, false))
			{
				minDist = dist;
				resFire = fire;
			}
		}

		return resFire;
	}

	private Fire GetFarestFire(Fire[] fires, float position, RotateDirection dir)
	{
		// Starting at 0 with >= lets any fire qualify, so a non-empty array never yields null, and
		// ties go to the later fire.
		float maxDist = 0.0f;
		Fire resFire = null;
		foreach (Fire fire in fires)
		{
			float dist = CircleHelper.GetDistance(position, fire.Position, dir);
			if (dist >= maxDist)
			{
				maxDist = dist;
				resFire = fire;
			}
		}

		return resFire;
	}

	/// <summary>
	/// Picks the direction away from the first blocking object found. Mines and objects with all
	/// colliders disabled never block. Fires are skipped unless treatFireAsObstacle is
	/// true.
	/// </summary>
	private RotateDirection GetPossibleDirection(float initPosition, float targetPosition, bool treatFireAsObstacle)
	{
		WorldObject[] objects = Map.Instance.GetAllWorldObjects();
		foreach (WorldObject worldObject in objects)
		{
			if (worldObject == Map.Instance.CurrentTank ||
				!IsColliderEnabled(worldObject))
			{
				continue;
			}

			if (!treatFireAsObstacle && worldObject is Fire)
			{
				continue;
			}

			if (worldObject is Mine)
			{
				continue;
			}

			// An object on the counterclockwise arc from init to target sends the tank clockwise,
			// and one on the clockwise arc sends it counterclockwise. The first object in list
			// order that lies on either arc decides.
			if (CircleHelper.IsBetween(worldObject.Position, initPosition, targetPosition, RotateDirection.Counterclockwise))
			{
				return RotateDirection.Clockwise;
			}

			if (CircleHelper.IsBetween(worldObject.Position, initPosition, targetPosition, RotateDirection.Clockwise))
			{
				return RotateDirection.Counterclockwise;
			}
		}

		// Reached only when no counted object lies on either arc; an error is logged and clockwise
		// is used.
		TDebug.LogError(":(:(:( Tu nigdy nie powinno dojsc, gdyz zawsze na planszy jest minimum 1 element - czolg przeciwnika");
		return RotateDirection.Clockwise;
	}

	/// <summary>
	/// True when at least one of the two directions is clear.
	/// </summary>
	private bool IsMovePossible(float initPosition, float targetPosition, bool treatFireAsObstacle)
	{
		return IsMovePossible(initPosition, targetPosition, RotateDirection.Clockwise, treatFireAsObstacle) ||
			 IsMovePossible(initPosition, targetPosition, RotateDirection.Counterclockwise, treatFireAsObstacle);
	}

	/// <summary>
	/// Unlike GetPossibleDirection and GetNearestObstacle, this does not skip mines, so they block
	/// a move.
	/// </summary>
	private bool IsMovePossible(float initPosition, float targetPosition, RotateDirection dir, bool treatFireAsObstacle)
	{
		WorldObject[] objects = Map.Instance.GetAllWorldObjects();
		foreach (WorldObject worldObject in objects)
		{
			if (worldObject == Map.Instance.CurrentTank ||
				!IsColliderEnabled(worldObject))
			{
				continue;
			}

			if (!treatFireAsObstacle && worldObject is Fire)
			{
				continue;
			}

			if (CircleHelper.IsBetween(worldObject.Position, initPosition, targetPosition, dir))
			{
				return false;
			}
		}

		return true;
	}

	private bool IsColliderEnabled(WorldObject wObject)
	{
		// An object counts as solid if any collider found under it is enabled; an object with no
		// colliders returns false and is ignored by the obstacle searches.
		var colliders = GameObjectHelper.GetAllComponentsInChildren<Collider>(wObject.gameObject, true);

		foreach (Collider collider in colliders)
		{
			if (collider.enabled)
			{
				return true;
			}
		}

		return false;
	}

	#endregion

	private void NotifyListener()
	{
		if (onDriveFinish != null)
		{
			onDriveFinish(true);
		}
	}

	/// <summary>
	/// Clockwise movement plays RunLeft and counterclockwise plays RunRight.
	/// </summary>
	private void MoveTankToPosition(float targetPosition, RotateDirection direction, float angularVelocity, WorldObjectActionDelegate onFinish)
	{
		Map.Instance.CurrentTank.ChangeAnimationImmediately((direction == RotateDirection.Clockwise) ? TankAnimationType.RunLeft : TankAnimationType.RunRight);
		Map.Instance.CurrentTank.MoveToPosition(targetPosition, direction, angularVelocity, worldObject =>
		{
			// Idle is set with the non-immediate ChangeAnimation once the move ends, before the
			// caller's continuation runs.
			Map.Instance.CurrentTank.ChangeAnimation(TankAnimationType.Idle);
			if (onFinish != null)
			{
				onFinish(worldObject);
			}
		});
	}
}
