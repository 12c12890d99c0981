/*
 * Plays back a shot move. It hides the refuel and weapon panels, locks user input, records round
 * data for the player's shots and pauses independent objects while the barrel turns; it then fires
 * the bullet and steers the camera after it. Completion can arrive through the bullet's finish
 * callback or its explosion event, and both lead to BeforeChat, whose counter lets only the first
 * call through. From there, an enemy shot with a pending chat message shows it with camera moves,
 * and each path ends in NotifyFinished. The static trigger flag is shared by all instances and is
 * cleared at the next explosion.
 */
using System;

using UnityEngine;

public class ShotSimulator : MoveSimulator
{
	private Shot shot;
	private MoveSimulationFinish onFinish;
	private Bullet bullet;
	private int beforeChatCounter;

	/// <summary>
	/// Static, so a trigger switch made by one shot stays on until any later explosion turns it
	/// off.
	/// </summary>
	private static bool isTriggersEnabled = false;

	public override void ProcessMove(Move move, MoveSimulationFinish onFinish)
	{
		Scheduler.Instance.AddTaskAtFrame(0, () =>
		{
			GameGui.Instance.Refuel.SetVisible(false);
			GameGui.Instance.Weapons2.Hide();
		});

		// Grenade, mine and seed shots count as long and never switch the colliders of independent
		// objects to triggers.
		bool isLongShot = false;
		switch (move.MoveId)
		{
			case MoveType.GrenadeRegularShot:
				isLongShot = true;
				break;

			case MoveType.GrenadeShot:
				isLongShot = true;
				break;

			case MoveType.MineShot:
				isLongShot = true;
				break;

			case MoveType.SeedShot:
				isLongShot = true;
				break;
		}

		if (!isTriggersEnabled && !isLongShot)
		{
			// Triggers are set for the player's shots, and for enemy shots unless the enemy game
			// version is ZERO.
			if ( (Map.Instance.CurrentTank == Map.Instance.EnemyTank && GameManager.CurrentEnemy.Game.Version != (uint)GameVersion.ZERO) ||
                 Map.Instance.CurrentTank == Map.Instance.PlayerTank)
			{
				EnableTriggersOnIndependentObjects(true);
				isTriggersEnabled = true;
			}
		}

		shot = (Shot)move;
		Map.Instance.BridgeCollidersEnabled(true, true);
		UserInput.Instance.IsEnabled = false;

		GameManager.DataToSynchronize.LastMoveServerTime = ServerTimer.Instance.Now;

		// Only the player's shot advances the round number and stores its angle and power in the
		// enemy game record.
		if (Map.Instance.CurrentTank == Map.Instance.PlayerTank)
		{
			GameManager.CurrentEnemy.Game.RoundNumber++;
			GameManager.CurrentEnemy.Game.LastPlayerAngle = shot.Angle;
			GameManager.CurrentEnemy.Game.LastPlayerPower = shot.Power;
			GameManager.DataToSynchronize.LastMove = shot.MoveId;

			GameGui.Instance.Windows.SetModeWindowVisible(false);
			GameGui.Instance.Windows.SetModeWindowVisible(false);
			GameGui.Instance.Weapons2.Hide( delegate()
			{
				GameGui.Instance.Weapons2.HideInfo();
				GameGui.Instance.Weapons2.Refresh();
			});

			GameGui.Instance.Refuel.SetVisible(false);
		}

		if (!TutorialMode.IsTutorial)
		{
			// disable guis sliders
			MainMenuManager.Instance.Menus["GameGui"].Elements["TopSlider"].ResponseForEvents = false;
			MainMenuManager.Instance.Menus["GameGui"].Elements["BottomSlider"].ResponseForEvents = false;
		}

		// stop all objects
		foreach (IndependentObject obj in Map.Instance.GetAllIndependentObjects())
		{
			obj.ShouldMove = false;
		}

		// Objects stay paused while the barrel turns and resume just before the bullet is fired.
		Map.Instance.CurrentTank.MoveBarrel(shot.Angle, () =>
		{
			PlayShotSound();

			// continue moving objects
			foreach (IndependentObject obj in Map.Instance.GetAllIndependentObjects())
			{
				obj.ShouldMove = true;
			}

			DoRealShot();
		});

		this.onFinish += onFinish;
		GameGui.Instance.NotifyShotStarted();
	}

	private void DoRealShot()
	{
		Map.Instance.CurrentTank.SetBulletType(shot.MoveId);
		bullet = Map.Instance.CurrentTank.Shoot(shot.Power, shot.Angle, OnShotFinished);
		bullet.OnExplosion += OnExplosion;

		// Splash shots zoom the camera out to the centre at maximum size, shotgun shots leave it
		// where it is, and every other shot is followed.
		if (shot.MoveId == MoveType.SplashShot)
		{
			GameCamera.Instance.SetCamera(Complex.Zero, GameCamera.Instance.Rotation, Balance.CurrentBalance.MaxCameraSize, null);
		}
		else if (shot.MoveId != MoveType.ShotgunShot)
		{
			StartCameraFollowing(bullet);
		}
	}

	private void AnimateExp(ActionDelegate onFinish)
	{
		// The experience animation runs only for the player's tank when online; otherwise the
		// continuation runs at once.
		if (Map.Instance.CurrentTank == Map.Instance.PlayerTank && !OfflineMode.IsOffline)
		{
			GameHelper.AddExpWithAnimation(Balance.CurrentEconomicBalance.ExperiencePerRound, onFinish);
		}
		else if (onFinish != null)
		{
			onFinish();
		}
	}

	private void EnableTriggersOnIndependentObjects(bool enable)
	{
		var objects = Map.Instance.GetAllIndependentObjects();
		foreach (IndependentObject obj in objects)
		{
			var colliders = obj.transform.GetComponentsInChildren<Collider>();
			foreach (Collider collider in colliders)
			{
				collider.isTrigger = enable;
			}
		}
	}
	
	#region after shot methods

	private void OnShotFinished(Bullet bullet)
	{
		Debug.Log("ShotSimulator::OnShotFinished()");

		Map.Instance.BridgeCollidersEnabled(false, false);

		AnimateExp(delegate()
		{
			TankMenu.NotifyAllMenusRendererNonActual();

			// When the last hit is an IndependentObject, BeforeChat is left to OnExplosion's
			// callback instead.
			if (bullet.LastHitObject == null || !(bullet.LastHitObject is IndependentObject))
			{
				BeforeChat();
			}
		});
	}

	private void BeforeChat()
	{
		// Post-increment: the first call sees 0 and continues, and each later call on this
		// instance returns, so the finish and explosion paths cannot both proceed.
		if (beforeChatCounter++ != 0)
		{
			return;
		}

		Debug.Log("ShotSimulator::BeforeChat()");

		if (Map.Instance.CurrentTank == Map.Instance.EnemyTank && !string.IsNullOrEmpty(GameManager.CurrentEnemy.Game.LastChatMessage))
		{
			ShowChat();
		}
		else
		{
			NotifyFinished();
		}
	}

	private void ShowChat()
	{
		Complex initPos = Complex.FromCartesian(Map.Instance.EnemyTank.transform.position);
		float upAngle = Map.Instance.EnemyTank.Position - GameCamera.Instance.GetUpAngle();
		// Scale is 20% of the way from the minimum to the maximum camera size.
		float scale = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.2f);
		GameCamera.Instance.SetCamera(initPos, upAngle, scale, () =>
		{
			GameGui.Instance.Texts.ShowChat(false, GameManager.CurrentEnemy.Game.LastChatMessage, OnChatFinished);
		});
	}

	private void OnChatFinished()
	{
		SetCameraToFinishPosition(() =>
		{
			NotifyFinished();
		});
	}

	private void StartCameraFollowing(Bullet bullet)
	{
		// Shots simulated to last under 0.3 are not followed, except nukes.
		if ((bullet.GetSimulatedShotTime() < 0.3f) && (shot.MoveId != MoveType.NukeShot))
		{
			return;
		}

		float currentScale = GameCamera.Instance.Scale;
		float stepScale = Mathf.Lerp(Balance.CurrentBalance.MinCameraSize, Balance.CurrentBalance.MaxCameraSize, 0.25f);
		
		float targetScale = (shot.MoveId == MoveType.SeedShot) ?
											Balance.CurrentBalance.TargetCameraScaleForSeed : stepScale;

		// Zoom speed spreads the scale change over the flight time; for example, scale 10 to 6
		// over 2 gives velocity 2.
		float velocity = Mathf.Abs(targetScale - currentScale) / bullet.GetSimulatedShotTime();

		if (shot.MoveId == MoveType.GrenadeShot || shot.MoveId == MoveType.GrenadeRegularShot)
		{
			// Grenades aim at 70% of the maximum size with a signed velocity, and the current and
			// target scales are passed below as min and max bounds.
			targetScale = 0.7f * Balance.CurrentBalance.MaxCameraSize;
			velocity = (targetScale - currentScale) / bullet.GetSimulatedShotTime();
		}

		// Rotation speed is ten times the trail length per unit of flight time.
		float rotateVelocity = 10f * bullet.GetSimulatedTrailLength() / 
			bullet.GetSimulatedShotTime();

		if (shot.MoveId == MoveType.GrenadeShot || shot.MoveId == MoveType.GrenadeRegularShot)
		{
			float min;
			float max;

			if (targetScale > currentScale)
			{
				min = currentScale;
				max = targetScale;
			}
			else
			{
				min = targetScale;
				max = currentScale;
			}

			GameCamera.Instance.Follow(bullet.gameObject,
												rotateVelocity,
												Balance.CurrentBalance.MaxCameraRotateVelocity,
												velocity,
												min,
												max);
		}
		else
		{
			// Nuke bullets get the zoom velocity negated.
			GameCamera.Instance.Follow(bullet.gameObject,
												rotateVelocity,
												Balance.CurrentBalance.MaxCameraRotateVelocity,
												(bullet is NukeShotBullet) ? -velocity : velocity);
		}
	}

	private void SetCameraToFinishPosition(ActionDelegate onFinish)
	{
		// After the enemy's turn the camera recentres at maximum size, rotated by the player
		// tank's position; after the player's turn it recentres but keeps its current rotation.
		if (Map.Instance.CurrentTank == Map.Instance.EnemyTank)
		{
			SetCameraToFinishPositionAfterEnemyTurn(onFinish);
		}
		else
		{
			SetCameraToFinishPositionAfterPlayerTurn(onFinish);
		}
	}

	private void SetCameraToFinishPositionAfterEnemyTurn(ActionDelegate onFinish)
	{
		Complex initPos = Complex.Zero;
		float upAngle = Map.Instance.PlayerTank.Position - GameCamera.Instance.GetUpAngle();
		float scale = Balance.CurrentBalance.MaxCameraSize;

		GameCamera.Instance.SetCamera(initPos, upAngle, scale, () =>
		{
			if (onFinish != null)
			{
				onFinish();
			}
		});
	}

	private void SetCameraToFinishPositionAfterEnemyTurnAndLoose(ActionDelegate onFinish)
	{
	}

	private void SetCameraToFinishPositionAfterPlayerTurn(ActionDelegate onFinish)
	{
		float scale = Balance.CurrentBalance.MaxCameraSize;
		GameCamera.Instance.SetCamera(Complex.Zero, GameCamera.Instance.Rotation, scale, () =>
		{
			if (onFinish != null)
			{
				onFinish();
			}
		});
	}

	private void SetCameraToFinishPositionAfterPlayerTurnAndWin(ActionDelegate onFinish)
	{
	}

	#endregion

	private void OnExplosion(Bullet bullet)
	{
		Debug.Log("ShotSimulator::OnExplosion()");
		if (isTriggersEnabled)
		{
			EnableTriggersOnIndependentObjects(false);
			isTriggersEnabled = false;
		}

		GameCamera.Instance.StopFollowing();
		IndependentObject.RunAnimationIfNeeded(bullet, () =>
		{
			BeforeChat();
		});
	}

	private void NotifyFinished()
	{
		if (onFinish != null)
		{
			onFinish(true);
		}
	}

	private void PlayShotSound()
	{
		if (shot.MoveId == MoveType.ShotgunShot)
		{
			SoundManager.Instance.PlaySound("Shotgun");
		}
		else if (shot.MoveId == MoveType.DisintegratorShot)
		{
			SoundManager.Instance.PlaySound("DisintegratorShot");
		}
		else
		{
			SoundManager.Instance.PlaySound("Shot");
		}
	}
}
