/*
 * Models a tank that drives around a planet on fuel, aims and fires bullets, takes damage and
 * loops state animations. Driving, timed barrel turns, fuel changes and animations are queued as
 * transforms on TransformManager, and the ids kept here let later calls cancel them. Aiming steps
 * a simulated bullet under gravity toward the planet centre (CountLine) and draws the path into up
 * to three line renderers. For the splash shot, that preview also stores where the split happens
 * so Shoot can reuse it. AfterCreate must run before any aiming, shooting or animation call,
 * because it looks up the child renderers and emitters those calls use.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tank : WorldObject
{
	/// <summary>
	/// Pending animation state. AnimationLogic reads it when a loop ends to pick what plays next,
	/// so setting it through ChangeAnimation only takes effect after the running animation
	/// finishes.
	/// </summary>
	private TankAnimationType currentAnimation = TankAnimationType.Idle;
	/// <summary>
	/// Each animation object is built once and reused every time its type is started; the idle pair
	/// differs only by the constructor flag.
	/// </summary>
	private TankAnimationIdle tankAnimationIdle = new TankAnimationIdle(false);
	private TankAnimationIdle tankAnimationIdleAim = new TankAnimationIdle(true);
	private TankAnimationHit tankAnimationHit = new TankAnimationHit();
	private TankAnimationRun tankAnimationRunLeft = new TankAnimationRun(TankDirection.Left, false);
	private TankAnimationRun tankAnimationRunRight = new TankAnimationRun(TankDirection.Right, false);
	private TankAnimationShot tankAnimationShotLeft = new TankAnimationShot(TankDirection.Left);
	private TankAnimationShot tankAnimationShotRight = new TankAnimationShot(TankDirection.Right);
	private TankAnimationShot tankAnimationShotUp = new TankAnimationShot(TankDirection.Up);
	private TankAnimationRun tankAnimationWheelRotateLeft = new TankAnimationRun(TankDirection.Right, true);
	private TankAnimationRun tankAnimationWheelRotateRight = new TankAnimationRun(TankDirection.Left, true);
	private TankAnimationHelper animationHelper;
	
	/// <summary>
	/// Current fuel. SetFuelImmediately never lets it drop below MinFuel, and CanStartMoving
	/// requires it to be above zero.
	/// </summary>
	public float Fuel;
	public TankType TankId;
		
	public float MinFuel;
		
	/// <summary>
	/// Filled by SetUpModifiers from TankId during AfterCreate. ArmorModifier is a percentage cut
	/// applied in TankGetHit, and FuelModifier is added to the starting fuel.
	/// </summary>
	public float PowerModifier;
	public float ArmorModifier;
	public float FuelModifier;

	/// <summary>
	/// Transform id of the animation now running; CancelCurrentAnimation cancels it before a new
	/// one starts.
	/// </summary>
	private int currentAnimationId;

	/// <summary>
	/// Selected weapon. It decides the bullet class in Shoot, the mass, diameter and length used by
	/// the aim preview, and whether the two splash lines are shown.
	/// </summary>
	private MoveType currentMoveType = MoveType.BaseShot;

	/// <summary>
	/// line draws the main aim path; line1 and line2 draw the two branches shown only for the
	/// splash shot.
	/// </summary>
	private LineRenderer line;
	private LineRenderer line1;
	private LineRenderer line2;

	private ParticleEmitter mudLeft;
	private ParticleEmitter mudRight;
	private ParticleEmitter smoke;

	private bool aimActive = false;
	private Transform head;
	
	private bool isPrevious = false;
	/// <summary>
	/// Position before the last immediate move. OnTriggerStart steps back to it after a collision,
	/// and GetLastPositionChange measures from it.
	/// </summary>
	private float previousPosition = 0;
	
	/// <summary>
	/// Written by PrepareLines while aiming and read by Shoot for the splash shot, so a splash shot
	/// uses whatever the last UpdateAim computed.
	/// </summary>
	private Vector3 splashExplosionVelocity;
	private Vector3 splashExplosionPosition;
	
	private int moveTransfromId;
	/// <summary>
	/// Guards StopMoving so that it only cancels a drive that was actually started.
	/// </summary>
	private bool moving = false;
	/// <summary>
	/// Set when a drive in that direction collides. Both flags are cleared by the
	/// MoveToPositionImmediately override.
	/// </summary>
	private bool blockMovingClockwise = false;
	private bool blockMovingCountercloskwise = false;
	private RotateDirection moveDirection = RotateDirection.Clockwise;
	
	/// <summary>
	/// Set true at the start of each UpdateAim; CountLine clears it if any simulated point falls
	/// off screen.
	/// </summary>
	private bool doesGameCameraSeeEntireLine = false;
	
	/// <summary>
	/// Callback passed to the last Shoot; OnShotFinished invokes it when the bullet reports it has
	/// finished.
	/// </summary>
	private ActionDelegate<Bullet> OnFinish;
	
	/// <summary>
	/// Fires the tank currently stands on, kept without duplicates by the Notify methods.
	/// </summary>
	private List<Fire> currentFires = new List<Fire>();
	
	private Transform barrelTransform;
	private Transform barrelColliderTransform;
	
	/// <summary>
	/// After OnDestroy, ChangeAnimationImmediately still cancels the running animation but returns
	/// before touching emitters or starting a new one, and cancel handlers skip HandleCancel.
	/// </summary>
	private bool wasDestroyed = false;
	
	private int fuelChangeTransformId;

	/// <summary>
	/// Prefab asset loaded in AfterCreate. CreateTankHitParticleSystem edits its components and
	/// then instantiates a copy.
	/// </summary>
	private GameObject tankHitParticleSystem;



	/// <summary>
	/// Tells physics to ignore contacts between the first WorldObjectTrigger's collider and every
	/// other collider under the tank, so the tank's own body does not fire its trigger.
	/// </summary>
	public void Start()
	{
		Collider trigger = GameObjectHelper.GetAllComponentsInChildren<WorldObjectTrigger>(this.gameObject, true)[0].collider;
		
		List<Collider> collidersWithoutTrigger = GameObjectHelper.GetAllComponentsInChildren<Collider>(this.gameObject, true);
		
		foreach (Collider collider in collidersWithoutTrigger)
		{
			if (collider != trigger)
			{
				Physics.IgnoreCollision(collider, trigger);
			}
		}
	}
	
	/// <summary>
	/// wasDestroyed is set before the animation change, so ChangeAnimationImmediately only cancels
	/// the running animation and never touches emitters that may already be gone.
	/// </summary>
	public void OnDestroy()
	{
		base.OnDestroy();
		this.wasDestroyed = true;
		this.ChangeAnimationImmediately(TankAnimationType.None);
	}
	
	/// <summary>
	/// Order matters here. Modifiers must be set before Fuel, which adds FuelModifier. The lines
	/// must be found before StopAim hides them, and the mud emitters must exist before
	/// ChangeAnimationImmediately switches them.
	/// </summary>
	public override void AfterCreate()
	{
		
		this.animationHelper = new TankAnimationHelper(this, false, false, false);
		this.SetUpModifiers();
		
		this.line = transform.FindChild("Line").gameObject.GetComponent("LineRenderer") as LineRenderer;
		this.line1 = transform.FindChild("Line1").gameObject.GetComponent("LineRenderer") as LineRenderer;
		this.line2 = transform.FindChild("Line2").gameObject.GetComponent("LineRenderer") as LineRenderer;
		
		this.head = transform.FindChild("Head");
		
		this.smoke = transform.FindChild("Smoke").gameObject.GetComponent("EllipsoidParticleEmitter") as ParticleEmitter;
		this.mudLeft = transform.FindChild("MudLeft").gameObject.GetComponent("EllipsoidParticleEmitter") as ParticleEmitter;
		this.mudRight = transform.FindChild("MudRight").gameObject.GetComponent("EllipsoidParticleEmitter") as ParticleEmitter;
		
		
		// Mud stays off until a run animation turns on the emitter on the trailing side.
		this.mudRight.emit = false;
		this.mudLeft.emit = false;
		
		this.barrelTransform = transform.FindChild("Head/Barrel").gameObject.transform;
		this.barrelColliderTransform = transform.FindChild("Collider/ColliderBarrel/ColliderBarrelMesh").gameObject.transform;
		
		this.tankHitParticleSystem = Resources.Load("Low/Prefabs/Effects/TankHitParticleSystem") as GameObject;
		
		this.StopAim();
		this.ChangeAnimationImmediately(TankAnimationType.Idle);
		this.SmokeAnimation();
		
		this.Fuel = Balance.CurrentBalance.InitialTankFuel + this.FuelModifier;
	}
	
	/// <summary>
	/// Life is saved as TargetLife, the value the life bar is heading to, not the value it is
	/// currently showing.
	/// </summary>
	public override WorldObjectData ToData()
	{
		TankData data = new TankData();
		data.TankId = this.TankId;
		data.Position = this.Position;
		data.Life = this.TargetLife;
		int result = GameHelper.ComparePlayerAndCurrentEnemyUUID();
		// TankNumber 0 goes to the player's tank when the UUID comparison is positive, and to the
		// enemy tank when it is negative; every other case gets 1. For example, with a result of
		// -1 the player's tank is 1 and the enemy's is 0. A result of 0 gives 1 to both tanks.
		data.TankNumber = result > 0 && this == Map.Instance.PlayerTank || result < 0 && this != Map.Instance.PlayerTank ? (byte)0 : (byte)1;
		return data;
	}
	
	/// <summary>
	/// Splash damage: only counts when the explosion's height is below TankHeight. Disintegrator
	/// damage waits for the dissolve effect to finish; every other bullet applies its damage at
	/// once.
	/// </summary>
	public override void OnBulletExplosion(Bullet bullet, float power, float height)
	{
		if (height < Balance.CurrentBalance.TankHeight)
		{
			// Gold is only shown when it is the player's turn and the tank being hit is not the
			// shooter.
			if (Map.Instance.CurrentTank == Map.Instance.PlayerTank && this != Map.Instance.CurrentTank)
			{
				GameHelper.StartAddCashAnimation(Balance.CurrentEconomicBalance.GoldForHit, transform.position, null);
			}
			
			if (bullet is DisintegratorShotBullet)
			{
				StartDisintegrationAnimation(power, bullet);
			}
			else
			{
				TankGetHit(power, bullet);
			}
		}
	}
	
	/// <summary>
	/// Direct hit: always uses the bullet's full PowerMax and spawns hit particles, except for the
	/// disintegrator, which goes through the dissolve path instead.
	/// </summary>
	public override void OnBulletHitAndExplosion(Bullet bullet)
	{
		if (Map.Instance.CurrentTank == Map.Instance.PlayerTank && this != Map.Instance.CurrentTank)
		{
			GameHelper.StartAddCashAnimation(Balance.CurrentEconomicBalance.GoldForHit, transform.position, null);
		}
		if (bullet is DisintegratorShotBullet)
		{
			StartDisintegrationAnimation(bullet.PowerMax, bullet);
		}
		else
		{
			CreateTankHitParticleSystem(bullet);
			
			TankGetHit(bullet.PowerMax, bullet);
		}
	}
	
	private void CreateTankHitParticleSystem(Bullet bullet)
	{
		// Lerp clamps its factor to the 0..1 range, so the scale stays between 1 and 1.35. For
		// example, PowerMax at half of ShotgunDamage gives 1.175, which turns emission 8..13 into
		// 9.4..15.275.
		float scale = Mathf.Lerp(1f, 1.35f, bullet.PowerMax / Balance.CurrentBalance.ShotgunDamage);
		Vector3 rndVelocity = new Vector3(transform.up.x * 3f, transform.up.y * 6.5f, 0);
		
		// particle
		tankHitParticleSystem.GetComponent <ParticleEmitter>().rndVelocity = rndVelocity;
		tankHitParticleSystem.GetComponent <ParticleAnimator>().force = (-transform.up)*1f;
		// The prefab asset itself is modified, so emission is reset to its base values before
		// scaling; otherwise the multipliers would pile up from hit to hit.
		tankHitParticleSystem.GetComponent<ParticleEmitter>().minEmission = 8f;
		tankHitParticleSystem.GetComponent<ParticleEmitter>().maxEmission = 13f;

		tankHitParticleSystem.GetComponent<ParticleEmitter>().minEmission *= scale;
		tankHitParticleSystem.GetComponent<ParticleEmitter>().maxEmission *= scale;

		// Spawns one unit along the tank's up vector, slightly in front of it (z minus 0.1), using
		// the tank's rotation.
		Object.Instantiate(tankHitParticleSystem, new Vector3(transform.position.x + transform.up.x, transform.position.y + transform.up.y, transform.position.z - 0.1F), transform.rotation);
	}
	
	public override void RunExplosionAnimation(Bullet bullet)
	{
		OnBulletHitAndExplosion(bullet);
	}




	
	/// <summary>
	/// Power and bullet are kept until the dissolve finishes, so OnDisintegrateAnimationFinished
	/// can apply the delayed damage.
	/// </summary>
	private float tempPower;
	private Bullet tempBullet;
	/// <summary>
	/// Original materials, stored by the order in which spriteNames children are found; there are
	/// eight slots for the eight names.
	/// </summary>
	private Material[] temporaryTankMaterial = new Material[8];
	private Material temporaryTracksMaterial;
	private Material modifiedTrancksMaterial;
	private string tracksSpriteName = "Tracks/Plane";
	string[] spriteNames = new string[] { "Head", "Head/Barrel", "Body2", "Body3","Body3/Shadow","Wheel1","Wheel2","Wheel3"};
	/// <summary>
	/// Swaps each child sprite that exists onto the dissolve material, saves the original material
	/// and starts a Dissolve. Only the Head's Dissolve gets the finish callback, so the restore
	/// step and the delayed damage both depend on the Head child being present.
	/// </summary>
	public void StartDisintegrationAnimation(float power, Bullet bullet)
	{
		if (bullet is DisintegratorShotBullet)
		{
			this.tempPower = power;
			this.tempBullet = bullet;
			
			// i counts only the children that were found, so each index matches the restore loop,
			// which walks the same names in the same order.
			int i = 0;
			foreach (string spriteName in spriteNames)
			{
				if (base.gameObject.transform.Find(spriteName) != null)
				{
					base.gameObject.transform.Find(spriteName).gameObject.AddComponent("Dissolve");
					this.temporaryTankMaterial [i] = base.gameObject.transform.Find(spriteName).gameObject.renderer.material;
					base.gameObject.transform.Find(spriteName).gameObject.renderer.material = AssetQualityManager.Instance.Load <Material>("Materials/DisintegrationMaterialTank");
					
					if (spriteName.Equals("Head"))
					{
						base.gameObject.transform.Find("Head").gameObject.GetComponent <Dissolve>().OnAnimationFinished = OnDisintegrateAnimationFinished;
					}
					
					base.gameObject.transform.Find(spriteName).gameObject.GetComponent <Dissolve>().StartAnimation(1.2f, true);
					
					++i;
				}
			}
			
			// The tracks keep a copy of their material and have their shader swapped in place with
			// a noise slice texture, instead of being assigned the shared dissolve material.
			if (base.gameObject.transform.Find(tracksSpriteName))
			{
				base.gameObject.transform.Find(tracksSpriteName).gameObject.AddComponent("Dissolve");
				this.temporaryTracksMaterial = (Material) Object.Instantiate(base.gameObject.transform.Find(tracksSpriteName).gameObject.renderer.material);
				
				base.gameObject.transform.Find(tracksSpriteName).gameObject.renderer.material.shader = Shader.Find("Custom Shaders/Dissolving");
				base.gameObject.transform.Find(tracksSpriteName).gameObject.renderer.material.SetTexture("_SliceGuide", AssetQualityManager.Instance.Load <Texture2D>("Textures/Animations/Disintegrator/noisemap"));
				
				base.gameObject.transform.Find(tracksSpriteName).gameObject.GetComponent <Dissolve>().StartAnimation(1.2f, true);
			}
		}
	}
	
	/// <summary>
	/// Puts back each saved material, removes the Dissolve components, then applies the held damage
	/// through TankGetHit.
	/// </summary>
	private void OnDisintegrateAnimationFinished()
	{
		int i = 0;
		
		foreach (string spriteName in spriteNames)
		{
			if (base.gameObject.transform.Find(spriteName) != null)
			{
				base.gameObject.transform.Find(spriteName).gameObject.renderer.material = this.temporaryTankMaterial [i];
				Destroy(base.gameObject.transform.Find(spriteName).gameObject.GetComponent <Dissolve>());
				++i;
			}
		}
		
		if (base.gameObject.transform.Find(tracksSpriteName))
		{
			base.gameObject.transform.Find(tracksSpriteName).gameObject.renderer.material = this.temporaryTracksMaterial;
			Destroy(base.gameObject.transform.Find(tracksSpriteName).gameObject.GetComponent <Dissolve>());
		}
		
		this.TankGetHit(this.tempPower, this.tempBullet);
	}



	
	/// <summary>
	/// Fuel cost grows with the absolute angle moved. For example, deltaAngle -2 with FuelBurning
	/// 0.5 uses 1 fuel.
	/// </summary>
	public override void OnObjectMovedWithAnimation(float deltaAngle, float deltaHeight)
	{
		this.UseFuel(Mathf.Abs(deltaAngle*Balance.CurrentBalance.FuelBurning));
	}

	/// <summary>
	/// Burns life each update but never lets it drop below GrenadeFireMinimalTankLifeToLeft. With a
	/// floor of 10 and a per-update damage of 5, life 12 is set straight to 10, while life 30 loses
	/// 5 times deltaTime and refreshes the smoke.
	/// </summary>
	public void OnFireDamage()
	{
		if (this.Life - Balance.CurrentBalance.GrenadeFireDamagePerUpdate < Balance.CurrentBalance.GrenadeFireMinimalTankLifeToLeft)
		{
			this.SetLifeImmediately(Balance.CurrentBalance.GrenadeFireMinimalTankLifeToLeft);
		}
		else
		{
			this.SetLifeImmediately(this.Life - Balance.CurrentBalance.GrenadeFireDamagePerUpdate*Time.deltaTime);
			this.SmokeAnimation();
		}
	}







	/// <summary>
	/// Stores the current position as previous and clears both direction blocks before moving, so a
	/// tank that was pushed elsewhere can drive both ways again.
	/// </summary>
	public override void MoveToPositionImmediately(float position, float height)
	{
		this.isPrevious = true;
		this.blockMovingClockwise = false;
		this.blockMovingCountercloskwise = false;

		this.previousPosition = Position;
		base.MoveToPositionImmediately(position,height);
	}
	
	/// <summary>
	/// In the tutorial, MOVE_LEFT allows only counterclockwise, MOVE_RIGHT allows only clockwise,
	/// and any other tutorial state allows no movement. Otherwise the direction must be unblocked
	/// and fuel must be above zero.
	/// </summary>
	public bool CanStartMoving(RotateDirection direction)
	{
		
		if (TutorialMode.IsTutorial)
		{
			if (TutorialMode.State == TutorialState.MOVE_LEFT)
			{
				if (direction != RotateDirection.Counterclockwise)
				{
					return false;
				}
			}
			else if (TutorialMode.State == TutorialState.MOVE_RIGHT)
			{
				if (direction == RotateDirection.Counterclockwise)
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		
		return (((direction == RotateDirection.Clockwise) && !blockMovingClockwise) || ((direction == RotateDirection.Counterclockwise) && !blockMovingCountercloskwise)) && Fuel > 0;
	}
	
	/// <summary>
	/// Fuel is not checked here, so callers use CanStartMoving first. Any earlier drive is stopped
	/// first, so at most one drive transform exists. The run animation is applied to Map's
	/// CurrentTank. A blocked direction returns false after the sun has already switched to
	/// FollowTank.
	/// </summary>
	public bool StartMoving(float angularVelocity, RotateDirection direction)
	{
		
		StopMoving();
		Map.Instance.Environment.Sun.ChangeState(SunState.FollowTank);
		
		if (((direction == RotateDirection.Clockwise) && !blockMovingClockwise) ||
			((direction == RotateDirection.Counterclockwise) && !blockMovingCountercloskwise))
		{
			SoundManager.Instance.PlaySound("EngineLoop", 1.0f , 0.3f , true);
			
			this.moving = true;
			this.moveDirection = direction;
			Map.Instance.CurrentTank.ChangeAnimationImmediately((direction == RotateDirection.Clockwise) ? TankAnimationType.RunRight : TankAnimationType.RunLeft);
			
			TankDriveTransform driveTransform = new TankDriveTransform(angularVelocity, direction);
			
			this.moveTransfromId = TransformManager.Instance.AddTransform(this.gameObject, new ITransform[] {driveTransform});
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Does nothing when no drive is running, so calling it more than once is harmless.
	/// </summary>
	public void StopMoving()
	{
		if (!moving)
		{
			return;
		}
		
		SoundManager.Instance.StopSound("EngineLoop", 1.0f);
		TransformManager.Instance.Cancel(this.moveTransfromId);
		Map.Instance.CurrentTank.ChangeAnimationImmediately(TankAnimationType.Idle);
		this.moving = false;
		
	}

	/// <summary>
	/// Contacts with its own colliders, fires and mines are ignored. Any other contact stops the
	/// tank, and if it was driving, also steps it back and blocks that direction.
	/// </summary>
	public override void OnTriggerStart(Collider trigger, Collider otherCollider, bool isSelfCollision)
	{
		if (isSelfCollision || otherCollider.GetComponent<Fire>() != null || otherCollider.GetComponent<Mine>() != null)
		{
			return;
		}
		if (moving)
		{
			// MoveToPositionImmediately overwrites previousPosition with the current position, so
			// the saved value is put back to keep the step-back point.
			float savedPreviousPosition = previousPosition;
			this.MoveToPositionImmediately(previousPosition);
			previousPosition = savedPreviousPosition;
			if (moveDirection == RotateDirection.Clockwise)
			{
				this.blockMovingClockwise = true;
			}
			else
			{
				this.blockMovingCountercloskwise = true;
			}
			UserInput.Instance.OnTankInCollision(this);
			GameGui.Instance.NotifyTrankStopDriving();
		}
		
		this.StopMoving();
	}
	
	/// <summary>
	/// Aims first, which also recomputes the splash split data, then sets the barrel and fires.
	/// </summary>
	public Bullet Shoot(float power, float barrelAngle, ActionDelegate<Bullet> OnFinish)
	{
		this.UpdateAim(power, barrelAngle);
		this.MoveBarrel(barrelAngle);
		return this.Shoot(power, OnFinish);
	}
	
	/// <summary>
	/// The barrel collider is turned off so the new bullet cannot hit its own barrel;
	/// OnShotFinished turns it back on.
	/// </summary>
	public Bullet Shoot(float power, ActionDelegate<Bullet> OnFinish)
	{
		this.StopAim();
		this.OnFinish = OnFinish;
		this.barrelColliderTransform.gameObject.collider.enabled = false;
		
		Vector3 shotPosition = GetEndOfBarrelPosition();
		
		float shotAngle = GetBarrelAngle();
		// Force follows the barrel's world angle. For example, 90 degrees with power 10 gives (0,
		// 10, 0).
		Vector3 shotForce = power * new Vector3(Mathf.Cos(shotAngle*Mathf.Deg2Rad), Mathf.Sin(shotAngle*Mathf.Deg2Rad), 0);
		
		Bullet bullet;

		switch (this.GetBulletType())
		{
			case MoveType.MineShot:
			bullet = MineShotBullet.Create(shotPosition, shotForce);
			break;
			
			case MoveType.BaseShot:
			bullet = BaseShotBullet.Create(shotPosition, shotForce);
			break;
			
			case MoveType.SuperShot:
			bullet = SuperShotBullet.Create(shotPosition, shotForce);
			break;
			
			case MoveType.MegaShot:
			bullet = MegaShotBullet.Create(shotPosition, shotForce);
			break;

			case MoveType.SniperShot:
			bullet = SniperShotBullet.Create(shotPosition, shotForce, GetBarrelAngle());
			break;

			case MoveType.SplashShot:
			bullet = SplashShotBullet.Create(shotPosition, shotForce, splashExplosionVelocity, splashExplosionPosition);
			break;

			case MoveType.GrenadeShot:
			bullet = GrenadeShotBullet.Create(shotPosition, shotForce);
			break;

			case MoveType.GrenadeRegularShot:
			bullet = GrenadeRegularShotBullet.Create(shotPosition, shotForce);
			break;
			
			case MoveType.SeedShot:
			bullet = SeedShotBullet.Create(shotPosition, shotForce);
			break;
			
			case MoveType.DisintegratorShot:
			bullet = DisintegratorShotBullet.Create(shotPosition, shotForce);
			break;
			
			case MoveType.NukeShot:
			bullet = NukeShotBullet.Create(shotPosition, shotForce, GetBarrelAngle());
			break;
			
			case MoveType.ShotgunShot:
			// The shotgun explodes at once. It is placed on the nearest obstacle in the direction
			// the barrel's local angle faces: clockwise at 90 degrees or less, counterclockwise
			// above. If no obstacle is found, it explodes at the barrel end.
			ShotgunShotBullet streamBullet = ShotgunShotBullet.Create(shotPosition, shotForce);
			WorldObject wObject = null;
			if (barrelTransform.transform.localEulerAngles.z <= 90)
			{
				wObject = streamBullet.GetNearestObstacle(RotateDirection.Clockwise, false);
			}
			else
			{
				wObject = streamBullet.GetNearestObstacle(RotateDirection.Counterclockwise, false);
			}
			streamBullet.wObject = wObject;
			if (wObject != null)
			{
				streamBullet.transform.position = wObject.transform.position;
			}
			streamBullet.Explode();
			bullet = streamBullet;
			
			break;
			
			default:
			
			bullet = BaseShotBullet.Create(shotPosition, shotForce);
			break;
		}
		
		// The after-shot effect component is taken from the bullet's own object; the shotgun
		// version also copies the barrel rotation.
		if (bullet is ShotgunShotBullet)
		{
			ShotgunAfterShotAnimation animation = bullet.GetComponent<ShotgunAfterShotAnimation>();
			animation.InitialPosition = GetShotgunAnimationPosition();
			animation.Rotation = this.barrelTransform.rotation;
			animation.StartAnimation(false, null);
			
		}
		else
		{
			BarrelAfterShotAnimation animation = bullet.GetComponent<BarrelAfterShotAnimation>();
			animation.InitialPosition = GetEndOfBarrelPosition();
			animation.StartAnimation(false, null);
		}
		
		bullet.OnFinish += OnShotFinished;
		
		// Recoil animation by world angle: below 75 is right, above 105 is left, anything in
		// between is up. For example, 60 degrees plays ShotRight.
		if (shotAngle < 75)
		{
			this.ChangeAnimationImmediately(TankAnimationType.ShotRight);
		}
		else if (shotAngle > 105)
		{
			this.ChangeAnimationImmediately(TankAnimationType.ShotLeft);
		}
		else
		{
			this.ChangeAnimationImmediately(TankAnimationType.ShotUp);
		}
		
		Map.Instance.Environment.Sun.ChangeState(SunState.FollowBullet, bullet.transform);
		
		// Shots by the player's tank mark the share state SPECIAL, except for the sniper, seed and
		// disintegrator types.
		if (this == Map.Instance.PlayerTank		&&
		    GetBulletType() != MoveType.SniperShot &&
		    GetBulletType() != MoveType.SeedShot && GetBulletType() != MoveType.DisintegratorShot)
		{
			Summary.ChangeShareState(ShareState.SPECIAL);
		}
		return bullet;
	}
	
	
	
	/// <summary>
	/// Shows the main line and its end marker, and also the two splash branches when the splash
	/// shot is selected.
	/// </summary>
	public void StartAim()
	{
		this.aimActive = true;
		this.ChangeAnimationImmediately(TankAnimationType.IdleAim);
		this.line.renderer.enabled = true;
		this.line.transform.FindChild("EndOfTheLine").renderer.enabled = true;
		
		if (this.GetBulletType() == MoveType.SplashShot)
		{
			this.line1.renderer.enabled = true;
			this.line2.renderer.enabled = true;
			this.line1.transform.FindChild("EndOfTheLine").renderer.enabled = true;
			this.line2.transform.FindChild("EndOfTheLine").renderer.enabled = true;
		}
		Map.Instance.Environment.Sun.ChangeState(SunState.FollowBullet);
	}
	
	/// <summary>
	/// Hides all three lines and their end markers and returns to the idle animation.
	/// </summary>
	public void StopAim()
	{
		this.aimActive = false;
		this.ChangeAnimationImmediately(TankAnimationType.Idle);
		this.line.renderer.enabled = false;
		this.line1.renderer.enabled = false;
		this.line2.renderer.enabled = false;
		
		this.line.transform.FindChild("EndOfTheLine").renderer.enabled = false;
		this.line1.transform.FindChild("EndOfTheLine").renderer.enabled = false;
		this.line2.transform.FindChild("EndOfTheLine").renderer.enabled = false;
	}


	/// <summary>
	/// Angles above 180 are capped at 180. The camera flag is reset before PrepareLine so that
	/// CountLine can clear it for this aim.
	/// </summary>
	public void UpdateAim(float power, float angle)
	{
		if (angle > 180)
		{
			angle = 180;
		}
		this.doesGameCameraSeeEntireLine = true;
		this.MoveBarrel(angle);
		this.PrepareLine(power);
		this.line1.renderer.enabled = GetBulletType() == MoveType.SplashShot ? true : false;
		this.line2.renderer.enabled = GetBulletType() == MoveType.SplashShot ? true : false;
	}
	
	public bool IsAimActive()
	{
		return this.aimActive;
	}

	/// <summary>
	/// Only changes the pending state, which AnimationLogic picks up after the running animation
	/// finishes.
	/// </summary>
	public void ChangeAnimation(TankAnimationType tankAnimation)
	{
		currentAnimation = tankAnimation;
	}
	
	/// <summary>
	/// Cancels the running animation and starts the requested one at once. A run throws mud from
	/// the side opposite its direction; any type not listed below (such as None) just stops the
	/// animation.
	/// </summary>
	public void ChangeAnimationImmediately(TankAnimationType tankAnimation)
	{
		currentAnimation = tankAnimation;
		this.CancelCurrentAnimation();
		
		if (this.wasDestroyed)
		{
			return;
		}
		
		mudRight.emit = false;
		mudLeft.emit = false;
		
		switch (tankAnimation)
		{
			case TankAnimationType.Idle:
			this.RunAnimation(tankAnimationIdle, tankAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.IdleAim:
			this.RunAnimation(tankAnimationIdleAim, tankAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.Hit:
			this.RunAnimation(tankAnimationHit, tankAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.RunLeft:
			this.RunAnimation(tankAnimationRunLeft, tankAnimation, AnimationLogic);
			mudRight.emit = true;
			break;
			
			case TankAnimationType.RunRight:
			this.RunAnimation(tankAnimationRunRight, tankAnimation, AnimationLogic);
			mudLeft.emit = true;
			break;
			
			case TankAnimationType.ShotLeft:
			this.RunAnimation(tankAnimationShotLeft, tankAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.ShotRight:
			this.RunAnimation(tankAnimationShotRight, tankAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.ShotUp:
			this.RunAnimation(tankAnimationShotUp, tankAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.RotateWheelLeft:
			this.RunAnimation(tankAnimationWheelRotateLeft, tankAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.RotateWheelRight:
			this.RunAnimation(tankAnimationWheelRotateRight, tankAnimation, AnimationLogic);
			break;
		}
	}
	
	public MoveType GetBulletType()
	{
		return this.currentMoveType;
	}
	
	public void SetBulletType(MoveType moveType)
	{
		this.currentMoveType = moveType;
	}
	
	public Vector3 GetAimCenter()
	{
		return this.head.position;
	}
	
	/// <summary>
	/// Distance moved since the last immediate move, as a signed difference in position.
	/// </summary>
	public float GetLastPositionChange()
	{
		return Position - previousPosition;
	}
	
	public bool DoesGameCameraSeeEntireLine()
	{
		return this.doesGameCameraSeeEntireLine;
	}
	
	/// <summary>
	/// Tweened barrel turn; onFinish runs when the transform list finishes. The transform id is not
	/// kept, so this turn cannot be cancelled through this class.
	/// </summary>
	public void MoveBarrel(float angle, ActionDelegate onFinish)
	{
		TankBarrelAnimation barrelAnimation = new TankBarrelAnimation(angle, 90f);
		TransformManager.Instance.AddTransform(this.gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
		                                       {
			if (t == TransformEventType.OnListFinished)
			{
				if (onFinish != null)
				{
					onFinish();
				}
			}
		}, 
		                                       barrelAnimation);
	}
	
	/// <summary>
	/// Instant turn: sets the barrel and the parent of its collider mesh to the same local angle,
	/// so the collider follows the sprite.
	/// </summary>
	public void MoveBarrel(float angle)
	{
		this.barrelTransform.localRotation = Quaternion.Euler(0, 0, angle);
		this.barrelColliderTransform.transform.parent.localRotation = Quaternion.Euler(0, 0, angle);
	}
	
	public float GetBarrelLocalAngle()
	{
		return this.barrelTransform.localRotation.eulerAngles.z;
	}
	
	/// <summary>
	/// World angle, which includes the tank's own rotation on the planet. This is the angle Shoot
	/// and the aim preview use for direction.
	/// </summary>
	public float GetBarrelAngle()
	{
		return this.barrelTransform.rotation.eulerAngles.z;
	}
	
	public void UseFuel(float fuelWastage)
	{
		this.SetFuelImmediately(this.Fuel - fuelWastage);
	}
	
	/// <summary>
	/// The result is clamped to MinFuel, so running out only happens when MinFuel is zero or below.
	/// The out-of-fuel handler is deferred through the Scheduler. Outside the tutorial, it only
	/// stops the drive and shows refuel when it is the player's turn.
	/// </summary>
	public void SetFuelImmediately(float fuel)
	{
		this.Fuel = Mathf.Max(this.MinFuel, fuel);
		if (this.Fuel <= 0)
		{
			ActionDelegate onNoFuel = delegate()
			{
				Map.Instance.Environment.Sun.ChangeState(SunState.NoFuel);
				if (TutorialMode.IsTutorial)
				{
					if (TutorialMode.State == TutorialState.MOVE_RIGHT)
					{
						GameGui.Instance.Refuel.SetVisible(true, null);
						(MainMenuManager.Instance.Menus["TutorialMenu"]).gameObject.GetComponent<TutorialMenu>().NotifyMoveRightFinish();
					}
					else if (TutorialMode.State == TutorialState.MOVE_LEFT)
					{
						(MainMenuManager.Instance.Menus["TutorialMenu"]).gameObject.GetComponent<TutorialMenu>().NotifyMoveLeftFinish();
					}	
					this.StopMoving();
				}
				else if(Map.Instance.CurrentTank == Map.Instance.PlayerTank)
				{
					GameGui.Instance.Refuel.SetVisible(true, null);
					this.StopMoving();
				}
			};
			Scheduler.Instance.AddTaskAtFrame(0, onNoFuel);
		}
	}
	
	
	/// <summary>
	/// Tweens fuel toward the target; any fuel tween still running is cancelled first, so only one
	/// is active.
	/// </summary>
	public void SetFuel(float fuel, float velocity, WorldObjectActionDelegate onFinish)
	{		
		this.CancelCurrentFuelChange();
		TankFuelTransform fuelTransform = new TankFuelTransform(fuel, velocity);
		
		this.fuelChangeTransformId = TransformManager.Instance.AddTransform(this.gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
		                                       {
			if (t == TransformEventType.OnListFinished)
			{
				if (onFinish != null)
				{
					onFinish(this);
				}
			}
		}, 
		                                       fuelTransform);
	}
	
	public void CancelCurrentFuelChange()
	{
		TransformManager.Instance.Cancel(this.fuelChangeTransformId);
	}
	
	/// <summary>
	/// Smoke grows as life falls and stops only at exactly full life. At 25 of 100 life, smokeSize
	/// is 0.75, which gives energy 4.5..7.5 and emission 3..5.25.
	/// </summary>
	public void SmokeAnimation()
	{
		if (this.Life == Balance.CurrentBalance.InitialTankLife)
		{
			this.smoke.emit = false;
		}
		else
		{
			float smokeSize = 1-this.Life/Balance.CurrentBalance.InitialTankLife;
			this.smoke.emit = true;
			this.smoke.minEnergy = 6*smokeSize;
			this.smoke.maxEnergy = 10*smokeSize;
			this.smoke.minEmission = 4*smokeSize;
			this.smoke.maxEmission = 7*smokeSize;	
		}
	}
	
	/// <summary>
	/// Saves the transform id for later cancelling. When the transform list finishes it passes the
	/// type on, so AnimationLogic can chain the next loop; on cancel it lets the animation reset
	/// unless the tank is destroyed.
	/// </summary>
	private void RunAnimation(TankAnimation animation, TankAnimationType animationType, TankAnimationDelegate onFinish)
	{
		this.currentAnimationId = TransformManager.Instance.AddTransform(this.gameObject, delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
		                                       {
			if (t == TransformEventType.OnListFinished)
			{
				if (onFinish != null)
				{
					onFinish(animationType);
				}
			}
			
			if (t == TransformEventType.OnTransformCancel && !this.wasDestroyed)
			{
				animation.HandleCancel();
			}
		}, 
		                                       animation);
	}
	
	private void CancelCurrentAnimation()
	{
		TransformManager.Instance.Cancel(this.currentAnimationId);
	}

	/// <summary>
	/// Hit and shot animations play once and then fall back to Idle; other states loop. Wheel
	/// rotation is not restarted here, so that chain ends after one run.
	/// </summary>
	private void AnimationLogic(TankAnimationType previousAnimation)
	{
		if (previousAnimation == TankAnimationType.Hit || previousAnimation == TankAnimationType.ShotLeft ||
		    previousAnimation == TankAnimationType.ShotRight || previousAnimation == TankAnimationType.ShotUp)
		{
			this.currentAnimation = TankAnimationType.Idle;
		}
		switch (currentAnimation)
		{
			case TankAnimationType.Idle:
			this.RunAnimation(tankAnimationIdle, currentAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.IdleAim:
			this.RunAnimation(tankAnimationIdleAim, currentAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.Hit:
			this.RunAnimation(tankAnimationHit, currentAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.RunLeft:
			this.RunAnimation(tankAnimationRunLeft, currentAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.RunRight:
			this.RunAnimation(tankAnimationRunRight, currentAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.ShotLeft:
			this.RunAnimation(tankAnimationShotLeft, currentAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.ShotRight:
			this.RunAnimation(tankAnimationShotRight, currentAnimation, AnimationLogic);
			break;
			
			case TankAnimationType.ShotUp:
			this.RunAnimation(tankAnimationShotUp, currentAnimation, AnimationLogic);
			break;
		}
	}
	
	private Vector3 GetEndOfBarrelPosition()
	{
		return transform.FindChild("Head/Barrel/EndOfBarrel").gameObject.transform.position;
	}
	
	/// <summary>
	/// One unit back from the barrel end along the barrel's direction, so the shotgun effect starts
	/// inside the barrel.
	/// </summary>
	private Vector3 GetShotgunAnimationPosition()
	{
		Vector3 shotgunDirection = (transform.FindChild("Head/Barrel/EndOfBarrel").gameObject.transform.position - transform.FindChild("Head/Barrel").gameObject.transform.position).normalized;
		Vector3 startPosition = transform.FindChild("Head/Barrel/EndOfBarrel").gameObject.transform.position - shotgunDirection;
		return startPosition;
	}
	
	/// <summary>
	/// Mass per weapon, used by CountLine so the preview curve matches the selected bullet's
	/// physics.
	/// </summary>
	private float GetBulletMass()
	{
		switch (this.GetBulletType())
		{
			case MoveType.MineShot:
			return Balance.CurrentBalance.MineShotMass;
			
			case MoveType.BaseShot:
			return Balance.CurrentBalance.BaseShotMass;
			
			case MoveType.SuperShot:
			return Balance.CurrentBalance.SuperShotMass;
			
			case MoveType.MegaShot:
			return Balance.CurrentBalance.MegaShotMass;

			case MoveType.SniperShot:
			return Balance.CurrentBalance.SniperShotMass;
			
			case MoveType.SplashShot:
			return Balance.CurrentBalance.SplashShotMass;
			
			case MoveType.GrenadeShot:
			return Balance.CurrentBalance.GrenadeShotMass;
			
			case MoveType.GrenadeRegularShot:
			return Balance.CurrentBalance.GrenadeRegularMass;
			
			case MoveType.SeedShot:
			return Balance.CurrentBalance.SeedShotMass;
			
			case MoveType.DisintegratorShot:
			return Balance.CurrentBalance.DisintegratorMass;
			
			case MoveType.NukeShot:
			return Balance.CurrentBalance.NukeShotMass;
			
			case MoveType.ShotgunShot:
			return Balance.CurrentBalance.DisintegratorMass;
			
			default:
			return Balance.CurrentBalance.BaseShotMass;
		}
	}
	
	/// <summary>
	/// Half-width used as the length of the side rays in CountLine, so wider bullets stop the
	/// preview earlier near walls.
	/// </summary>
	private float GetBulletDiameter()
	{
		switch (this.GetBulletType())
		{
			case MoveType.MineShot:
			return 0.12f;
			
			case MoveType.BaseShot:
			case MoveType.SuperShot:
			case MoveType.MegaShot:
			return 0.12f;

			case MoveType.SniperShot:
			return 0.1f;
	
			case MoveType.SplashShot:
			return 0.052f;
			
			case MoveType.GrenadeShot:
			return 0.12f;
			
			case MoveType.GrenadeRegularShot:
			return 0.12f;
			
			case MoveType.SeedShot:
			return 0.105f;
			
			case MoveType.DisintegratorShot:
			return 0.12f;
			
			case MoveType.NukeShot:
			return 0.24f;
			
      case MoveType.ShotgunShot:
			return 0.12f;
			
			default:
			return 0.1f;
		}
	}
	
	/// <summary>
	/// Builds the force the same way Shoot does, so the preview matches the real shot. The main
	/// line's travelled length is then used as the splash length.
	/// </summary>
	private void PrepareLine(float power)
	{
		float shotAngle = GetBarrelAngle();
		
		Vector3 shotPosition = GetEndOfBarrelPosition();
		Vector3 shotForce = new Vector3(power * Mathf.Cos(shotAngle * Mathf.Deg2Rad), power * Mathf.Sin(shotAngle * Mathf.Deg2Rad), 0);
				
		float splashPosition = this.PrepareLine(this.line, shotForce, shotPosition, Vector3.zero, GetMaxLineLength());
		
		if (this.currentMoveType == MoveType.SplashShot)
		{
			this.PrepareLines(splashPosition, shotForce, shotPosition, Vector3.zero);
		}
	}
	
	/// <summary>
	/// Draws the simulated points and places the end marker. The counter is incremented before the
	/// checks, so the check for Count-1 catches the second-to-last point and the check for Count
	/// catches the last one. With a single point, lastButOnePoint stays zero.
	/// </summary>
	private float PrepareLine(LineRenderer actLine, Vector3 forceValue, Vector3 positionValue, Vector3 velocityValue, float finalLength)
	{
		Vector3 endOfTheLine = Vector3.zero;
		Vector3 lastButOnePoint = Vector3.zero;
		
		bool isHittingObject;
		Vector3 velocity;
		Vector3 position;
		float length;
		LinkedList<Vector3> points = CountLine(forceValue, positionValue, velocityValue, finalLength, out velocity, out position, out length, out isHittingObject);
		actLine.SetVertexCount(points.Count);
		int counter = 0;
		foreach (Vector3 point in points)
		{
			actLine.SetPosition(counter++, point);
			if (counter == points.Count - 1)
			{
				lastButOnePoint = point;
			}
			if (counter == points.Count)
			{
				endOfTheLine = point;
			}
		}
		
		float textureRepeats = length*2.0f;
		// The texture repeat count is truncated to an int, so the pattern keeps its spacing. For
		// example, a length of 3.7 gives 7 repeats.
		actLine.renderer.material.mainTextureScale = new Vector2((int) textureRepeats, 1);
		tk2dSprite endOfLineSprite = actLine.transform.FindChild("EndOfTheLine").gameObject.GetComponent<tk2dSprite>();
		
		// A blocked path shows the larger aim_3 marker with no direction; a free path shows aim_2
		// turned along the final segment.
		if (isHittingObject)
		{
			endOfLineSprite.spriteId = endOfLineSprite.GetSpriteIdByName("aim_3");
			endOfLineSprite.transform.localScale = new Vector3(4.5f, -4.5f, 4.5f);
		}
		else
		{
			endOfLineSprite.spriteId = endOfLineSprite.GetSpriteIdByName("aim_2");
			endOfLineSprite.transform.localScale = new Vector3(2.5f, -2.5f, 2.5f);
		}
		endOfLineSprite.transform.position = new Vector3(endOfTheLine.x, endOfTheLine.y, -0.111f);
		
		
		if (!isHittingObject)
		{
			endOfLineSprite.transform.right = (endOfTheLine - lastButOnePoint).normalized;
		}
		else
		{
			endOfLineSprite.transform.right = Vector3.zero;
		}
		
		return length;
	}
	
	/// <summary>
	/// Simulates half the main line's length to find the split point, then stores that velocity and
	/// position for Shoot. From the split, it draws two branches, each half the length, with
	/// velocity scaled by one plus each percent. For example, 0.2 gives 1.2 times the velocity.
	/// </summary>
	private void PrepareLines(float splashPosition, Vector3 forceValue, Vector3 positionValue, Vector3 velocityValue)
	{
		bool isHittingObjectOut;
		Vector3 velocity, position;
		float length;
		LinkedList<Vector3> points = CountLine(forceValue, positionValue, velocityValue, splashPosition * 0.5f, out velocity, out position, out length, out isHittingObjectOut);
		this.splashExplosionVelocity = velocity;
		this.splashExplosionPosition = position;
		this.PrepareLine(this.line1, Vector3.zero, position, velocity + (Balance.CurrentBalance.SplashFurtherVelocityPercent) * velocity, splashPosition * 0.5f);
		this.PrepareLine(this.line2, Vector3.zero, position, velocity + (Balance.CurrentBalance.SplashCloserVelocityPercent) * velocity, splashPosition * 0.5f);
	}
	
	/// <summary>
	/// Euler steps at fixedDeltaTime. Each step adds gravity toward the planet centre and divides
	/// the force by mass. The force is cleared after every step, so forceValue acts as a
	/// single-step impulse. The loop ends when the summed step lengths reach finalLength or a ray
	/// hits something; a finalLength of zero or less returns only the start point.
	/// </summary>
	public LinkedList<Vector3> CountLine(Vector3 forceValue, Vector3 positionValue, Vector3 velocityValue, float finalLength,
	                                      out Vector3 velocityOut, out Vector3 positionOut, out float lengthOut, out bool isHittingObjectOut)
	{
		LinkedList<Vector3> points = new LinkedList<Vector3>();
		bool isHittingObject = false;
		
		float timeDelta = Time.fixedDeltaTime;
		
		float bulletMass = this.GetBulletMass();
		
		float lengthCounter = 0;
		
		Vector3 bulletForce = forceValue;
		Vector3 bulletPosition = new Vector3(positionValue.x, positionValue.y, -0.11f);
		Vector3 bulletVelocity = velocityValue;
		
		points.AddLast(bulletPosition);
		
		while (lengthCounter < finalLength)
		{
			Vector3 gravityDirection = (Balance.CurrentBalance.Gravity * (Map.Instance.Planet.transform.position - bulletPosition).normalized);
			bulletForce += gravityDirection;//update power
			
			Vector3 acceleration = bulletForce / bulletMass;
			bulletVelocity += acceleration * timeDelta;
			
			bulletPosition += bulletVelocity * timeDelta;
			bulletForce = Vector3.zero;
			
			//prepare line update
			
			lengthCounter += (points.Last.Value - bulletPosition).magnitude;
			
			//prepare ray
			float rayLength = (points.Last.Value - bulletPosition).magnitude * 2;
			// Ray length is twice the last step, but never less than 0.2, so slow steps can still
			// see what is just ahead.
			if (rayLength < 0.2f)
			{
				rayLength = 0.2f;
			}
			
			Vector3 rayDirection = (bulletPosition - points.Last.Value).normalized;
			Vector3 rightOfDirection = new Vector3(rayDirection.y, -rayDirection.x, rayDirection.z);
			Vector3 leftOfDirection = new Vector3(-rayDirection.y, rayDirection.x, rayDirection.z);
			RaycastHit hit;
			float multipler = 5;
			// Samples five points along the last step, from the new position back toward the
			// previous one. At each point it casts a ray to each side, the length of the bullet's
			// diameter, so the preview stops where the bullet's width would touch. The tank's
			// barrel collider, its Trigger child and all trigger colliders are ignored.
			for (int i = 0; i < multipler; ++i)
			{
				Vector3 raycastPosition = bulletPosition;
				Vector3 startPosition = points.Last.Value;
				Vector3 delta = startPosition - raycastPosition;
				if (Physics.Raycast(raycastPosition + (float)i / multipler * delta, rightOfDirection, out hit, GetBulletDiameter()) &&
				    hit.transform != this.barrelColliderTransform &&
				    hit.transform != this.transform.FindChild("Trigger").transform &&
				    !hit.collider.isTrigger)
				{
					points.AddLast(new Vector3(hit.point.x, hit.point.y, -0.11f));
					isHittingObject = true;
					break;
				}
				if (Physics.Raycast(raycastPosition + (float)i / multipler * delta, leftOfDirection, out hit, GetBulletDiameter()) &&
				    hit.transform != this.barrelColliderTransform &&
				    hit.transform != this.transform.FindChild("Trigger").transform &&
				    !hit.collider.isTrigger)
				{
					points.AddLast(new Vector3(hit.point.x, hit.point.y, -0.11f));
					isHittingObject = true;
					break;
				}
			}
			if (isHittingObject)
			{
				break;
			}
			// Forward probe from the new position. On any hit the hit point becomes the last
			// point, while positionOut remains the simulated position.
			if (Physics.Raycast(bulletPosition, rayDirection, out hit, rayLength) &&
			    hit.transform != this.barrelColliderTransform &&
			    hit.transform != this.transform.FindChild("Trigger").transform &&
			    !hit.collider.isTrigger)
			{
				points.AddLast(new Vector3(hit.point.x, hit.point.y, -0.11f));
				isHittingObject = true;
				break;
			}
			points.AddLast(bulletPosition);
			
			// Checks every drawn point against the screen bounds; one point off screen clears the
			// flag for the whole line.
			if (this.doesGameCameraSeeEntireLine)
			{
				Vector3 loc = GameCamera.Instance.camera.WorldToScreenPoint(bulletPosition);
				if (loc.x >= Screen.width || loc.x < 0 || loc.y >= Screen.height || loc.y < 0)
				{
					this.doesGameCameraSeeEntireLine = false;
				}
			}
		}
		
		velocityOut = bulletVelocity;
		positionOut = bulletPosition;
		lengthOut = lengthCounter;
		isHittingObjectOut = isHittingObject;
		
		return points;
	}
	
	/// <summary>
	/// Preview length per weapon; the shotgun uses its firing range instead of a target line
	/// length.
	/// </summary>
	private float GetMaxLineLength()
	{
		switch (this.GetBulletType())
		{
			case MoveType.MineShot:
			return Balance.CurrentBalance.MineShotTargetLineLength;
			
			case MoveType.BaseShot:
			return Balance.CurrentBalance.BaseShotTargetLineLength;
			
			case MoveType.SuperShot:
			return Balance.CurrentBalance.SuperShotTargetLineLength;
			
			case MoveType.MegaShot:
			return Balance.CurrentBalance.MegaShotTargetLineLength;
			
			case MoveType.GrenadeShot:
			return Balance.CurrentBalance.GrenadeShotTargetLineLength;
			
			case MoveType.GrenadeRegularShot:
			return Balance.CurrentBalance.GrenadeRegularTargetLineLength;
			
			case MoveType.SeedShot:
			return Balance.CurrentBalance.SeedShotTargetLineLength;
			
			case MoveType.SniperShot:
			return Balance.CurrentBalance.SniperShotTargetLineLength;
			
			case MoveType.SplashShot:
			return Balance.CurrentBalance.SplashShotTargetLineLength;
			
			case MoveType.DisintegratorShot:
			return Balance.CurrentBalance.DisintegratorTargetLineLength;
			
			case MoveType.NukeShot:
			return Balance.CurrentBalance.NukeShotTargetLineLength;
			
			case MoveType.ShotgunShot:
			return Balance.CurrentBalance.ShotgunRange;
			
			default:
			return Balance.CurrentBalance.SniperShotTargetLineLength;
		}
	}
	
	/// <summary>
	/// Turns the barrel collider back on, then passes the finished bullet to the callback given to
	/// Shoot, if any.
	/// </summary>
	private void OnShotFinished(Bullet bullet)
	{
		this.barrelColliderTransform.gameObject.collider.enabled = true;
		
		if (this.OnFinish != null)
		{
			this.OnFinish(bullet);	
		}
	}
	


	/// <summary>
	/// Armor is a percentage cut. For example, ArmorModifier 20 turns power 50 into 40.
	/// </summary>
	private void TankGetHit(float power, Bullet bullet)
	{
		power = (1 - this.ArmorModifier / 100) * power;
		
		// Uses the life currently shown, not the target, to decide whether this hit empties life;
		// in that case both life bars are hidden.
		if (this.Life-power <= 0)
		{
			GameGui.Instance.playerBars.SetVisible(false, null);
			GameGui.Instance.enemyBars.SetVisible(false, null);
			
			
			if (this == Map.Instance.EnemyTank)
			{
				Summary.ChangeShareState(ShareState.KILL);
			}
		}
		
		bullet.NotifyTankWasShot();
		
		// Life animates from TargetLife down by the reduced power at rate 21. When the bar
		// finishes, the bullet is told, and its finish handler runs if its explosion has already
		// ended.
		this.SetLife(this.TargetLife - power, 21f, delegate(WorldObject worldObject)
		             {
			bullet.NotifyLifeBarAnimationEnd();
			if (bullet.IsExplosionAnimationFinished)
			{
				bullet.OnExplosionAnimationFinished();
			}
		});
		
		if (!(bullet is DisintegratorShotBullet))
		{
			this.ChangeAnimationImmediately(TankAnimationType.Hit);
		}
		
		this.SmokeAnimation();
		
		
		// Sun reaction: the player's tank hit on its own turn is HitItself, hit on the enemy's
		// turn is GetHit, and any other tank being hit is HitEnemy plus a HIT share state.
		if (this == Map.Instance.PlayerTank)
		{
			if (Map.Instance.CurrentTank == Map.Instance.PlayerTank)
			{
				Map.Instance.Environment.Sun.ChangeState(SunState.HitItself);
			}
			else
			{
				Map.Instance.Environment.Sun.ChangeState(SunState.GetHit);
			}
		}
		else
		{
			Map.Instance.Environment.Sun.ChangeState(SunState.HitEnemy);
			Summary.ChangeShareState(ShareState.HIT);
		}
	}
	
	private void OnLifeSetFinish(WorldObject worldObject)
	{
	}
	
	/// <summary>
	/// Adds the fire only if it is not already listed, so standing in the same fire twice counts
	/// once.
	/// </summary>
	public void NotifyStartStandOnFire(Fire fire)
	{
		if (!this.currentFires.Contains(fire))
		{
			this.currentFires.Add(fire);	
		}
	}
	
	public void NotifyFinishStandOnFire(Fire fire)
	{
		if (this.currentFires.Contains(fire))
		{
			this.currentFires.Remove(fire);	
		}
	}
	
	public bool DoesTankStandOnFire()
	{
		return this.currentFires.Count > 0;
	}
	
	/// <summary>
	/// Each listed TankType sets its armor, power and fuel stats from the balance data, each
	/// multiplied by the matching unit. Any TankId not listed keeps its current modifier values.
	/// </summary>
	private void SetUpModifiers()
	{
		switch (TankId)
		{
			case TankType.Tank1:
			ArmorModifier = Balance.CurrentBalance.GrassEaterArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.GrassEaterPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.GrassEaterFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank3:
			ArmorModifier = Balance.CurrentBalance.GreyGoliathArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.GreyGoliathPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.GreyGoliathFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank15:
			ArmorModifier = Balance.CurrentBalance.KingsRansomArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.KingsRansomPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.KingsRansomFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank5:
			ArmorModifier = Balance.CurrentBalance.PeaceMakerArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.PeaceMakerPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.PeaceMakerFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank8:
			ArmorModifier = Balance.CurrentBalance.DesertTigerArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.DesertTigerPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.DesertTigerFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank2:
			ArmorModifier = Balance.CurrentBalance.SeaConquerorArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.SeaConquerorPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.SeaConquerorFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank7:
			ArmorModifier = Balance.CurrentBalance.FieryDevilArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.FieryDevilPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.FieryDevilFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank13:
			ArmorModifier = Balance.CurrentBalance.VioletFuryArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.VioletFuryPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.VioletFuryFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank11:
			ArmorModifier = Balance.CurrentBalance.BigBrainArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.BigBrainPower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.BigBrainFuel * Balance.CurrentBalance.FuelUnit;
			break;
			
			case TankType.Tank14:
			ArmorModifier = Balance.CurrentBalance.ChromeJusticeArmor * Balance.CurrentBalance.ArmorUnit;
			PowerModifier = Balance.CurrentBalance.ChromeJusticePower * Balance.CurrentBalance.PowerUnit;
			FuelModifier = Balance.CurrentBalance.ChromeJusticeFuel * Balance.CurrentBalance.FuelUnit;
			break;
		}
	}
}
