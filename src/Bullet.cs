/*
 * Base for projectiles fired around a planet. Create instantiates a prefab, where Awake loads
 * balance values and hit effects, and then Init applies the launch force, adds the current tank's
 * power modifier and precomputes a trajectory. Each unpaused physics step pulls the bullet toward
 * the planet centre and watches for orbiting, which ends in OnOrbitDetected. Contacts collected in
 * inCollision drive the water splash check, the default first-collision explosion and
 * SendExplosionEvent, which also reaches objects by angular distance. Finishing waits for the
 * explosion animation and, when flagged, a life bar animation before destroying the object and
 * raising OnFinish.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Bullet : MonoBehaviour 
{
    /// <summary>
    /// PowerMax and PowerMin bound the falloff in GetExplosionPower. ExplosionDistance is compared
    /// with the angular value from GetDistanceToWorldObject, not a world-space length. LoadBalance
    /// sets all three in Awake.
    /// </summary>
    public float PowerMax;
    public float PowerMin;
    public float ExplosionDistance;

    /// <summary>
    /// Holds one entry per contact point, so the same collider can appear several times.
    /// OnCollisionEnter fills it and OnCollisionExit prunes it; it is read for the splash,
    /// planet-hit and direct-hit checks.
    /// </summary>
    protected List<Collider> inCollision = new List<Collider>();
    /// <summary>
    /// Counts only collisions that got past the water check, so OnCollision receives 1 for the
    /// first real hit.
    /// </summary>
    private int collisionCounter = 0;
    
	/// <summary>
	/// Seconds counted by CheckOrbit toward BulletOrbitTime. wasOrbitDetected is set by either
	/// orbit path and stops the timer path from firing OnOrbitDetected again.
	/// </summary>
	private float timeFromAwake = 0.0f;
	private bool wasOrbitDetected = false;

    /// <summary>
    /// Set only for objects touched directly in SendExplosionEvent; objects that are merely inside
    /// the blast radius leave it unchanged.
    /// </summary>
    public WorldObject LastHitObject { get; private set;}
	private Tank tank;
	/// <summary>
	/// Results of Simulate, returned by the getters.
	/// </summary>
	private float simulatedShotTime;
	private float simulatedTrailLength;

	/// <summary>
	/// Kept for Simulate, which passes it to the tank's CountLine.
	/// </summary>
	private Vector3 initialForce;

	/// <summary>
	/// Both are reset and set by SendExplosionEvent. wasObstacleHit is set only for obstacles
	/// touched directly, while hitObstacle is also assigned for obstacles inside the blast radius,
	/// so it holds whichever obstacle was assigned last.
	/// </summary>
	protected bool wasObstacleHit;
	protected Obstacle hitObstacle;

    /// <summary>
    /// Set when the explosion animation ends, even while destruction is held back for the life bar.
    /// </summary>
    public bool IsExplosionAnimationFinished = false;

    protected abstract void LoadBalance();

    /// <summary>
    /// NotifyExplosion and NofityFinish raise these only when they are non-null.
    /// </summary>
    public ActionDelegate<Bullet> OnFinish;
    public ActionDelegate<Bullet> OnExplosion;

    /// <summary>
    /// Gates only the time-based fallback in CheckOrbit; detection by direction switches runs
    /// regardless of this flag.
    /// </summary>
    public bool ShouldCheckOrbit = true;
	
	/// <summary>
	/// Unity runs this inside Instantiate in Create, so the LoadBalance values exist before Init
	/// adds the tank's modifier to them.
	/// </summary>
	public void Awake()
	{
		wasOrbitDetected = false;
        LastHitObject = null;
        LoadBalance();
        planetHitParticleSystemGrassPrefab = Resources.Load("Low/Prefabs/Effects/PlanetHitParticleSystemGrass") as GameObject;
        planetHitParticleSystemMudPrefab = Resources.Load("Low/Prefabs/Effects/PlanetHitParticleSystemMud") as GameObject;
	}

	/// <summary>
	/// Gravity and orbit checks stop while the game is paused. Subclasses that declare their own
	/// FixedUpdate call this after their own pause check.
	/// </summary>
	public void FixedUpdate()
	{
		if (GameManager.IsGamePaused)
		{
			return;
		}

		ApplyGravity();
		CheckOrbit();			
	}

    /// <summary>
    /// Contacts are recorded before the splash check so CheckWaterSplash can see them. The counter
    /// advances only when the collision isn't swallowed by water.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contactPoint in collision.contacts)
        {
            inCollision.Add(contactPoint.otherCollider);
        }

        if (CheckWaterSplash())
        {
            return;
        }

        OnCollision(collision, ++collisionCounter);
    }

    /// <summary>
    /// Removes one entry for each of this collision's contacts, leaving contacts from other
    /// collisions in place.
    /// </summary>
    public void OnCollisionExit(Collision collision)
    {
        foreach (ContactPoint contactPoint in collision.contacts)
        {
            inCollision.Remove(contactPoint.otherCollider);
        }
    }

    /// <summary>
    /// A trigger contact only plays an IndependentObject's animation; nothing is exploded here. The
    /// WorldObject is looked up on the collider's parent when there is one, otherwise on the
    /// collider itself.
    /// </summary>
    public void OnTriggerEnter(Collider col)
    {
        WorldObject worldObject = null;

        if (worldObject == null && col.transform.parent != null)
        {
            worldObject = col.transform.parent.GetComponent<WorldObject>();                        
        }
        else if (worldObject == null && col.transform != null)
        {
            worldObject = col.transform.GetComponent<WorldObject>();
        }

        if (worldObject != null)
        {
            if (worldObject is IndependentObject)
            {
                IndependentObject indepObject = (IndependentObject) worldObject;
                indepObject.RunAnimation(false, null);
            }
        }
    }

	/// <summary>
	/// Cancelling the orbit task first keeps a pending OnOrbitDetected from firing after the blast.
	/// DoExplode reads inCollision before TurnOff disables the collider, and listeners are notified
	/// only after the bullet has stopped. Outside the tutorial the camera also shakes.
	/// </summary>
	public void Explode()
	{
		Scheduler.Instance.CancelTask(orbitTaskId);
        DoExplode();
        TurnOff();
        NotifyExplosion();

        if (!TutorialMode.IsTutorial)
        {
            ShakeCamera();            
        }
	}

    /// <summary>
    /// Looks for a Bridge on each touched collider or its parent. A hit on the collider named
    /// WaterCollider lets the bridge handle the bullet, stops the bullet and raises OnExplosion.
    /// Any other collider of a bridge that reports a splash just returns true, which still keeps
    /// OnCollision from running.
    /// </summary>
    private bool CheckWaterSplash()
    {
        foreach (Collider touchedCollider in inCollision)
        {
            Bridge bridge = touchedCollider.GetComponent<Bridge>();
            if (bridge == null && touchedCollider.transform.parent != null)
            {
                bridge = touchedCollider.transform.parent.GetComponent<Bridge>();
            }
            if (bridge != null && touchedCollider.gameObject.name == "WaterCollider" && bridge.CheckWaterSplash())
            {                
                bridge.OnBulletHitAndExplosion(this);
                TurnOff();
                NotifyExplosion();
                return true;
            }
            else if (bridge != null && bridge.CheckWaterSplash())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shake scales with PowerMax relative to ShotgunDamage. At equal values the power is 1.1 and
    /// the time 1.0 s. At half, the power stays at the 1.1 floor and the time is 0.65 s. At double,
    /// the power is 2.2 and the time 1.7 s.
    /// </summary>
    private void ShakeCamera()
    {
        const float MIN_SHAKE_POWER = 1.1f;

        float shakePower = Mathf.Max(PowerMax / Balance.CurrentBalance.ShotgunDamage * MIN_SHAKE_POWER, MIN_SHAKE_POWER);
        float shakeTime = 0.3f + (PowerMax / Balance.CurrentBalance.ShotgunDamage * 0.7f);

        iTween.ShakePosition(GameCamera.Instance.gameObject, new Vector3(shakePower, shakePower, shakePower), shakeTime);
    }
    #region Instantiation

    /// <summary>
    /// Awake has already run inside Instantiate, so Init sees the loaded balance values. Parenting
    /// to the planet comes after Init has placed the bullet at its world position.
    /// </summary>
    protected static Bullet Create(string bulletName, Vector3 position, Vector3 initialForce)
    {
        GameObject go = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Bullets/" + bulletName);        
        GameObject newObject = Instantiate(go) as GameObject;
        Bullet bullet = newObject.GetComponent<Bullet>();
        bullet.Init(position, initialForce);
        bullet.transform.parent = Map.Instance.Planet.transform;

        return bullet;
    }

	/// <summary>
	/// Order matters here: position and force are applied first, and FindOwnerTank supplies the
	/// tank that Simulate traces with.
	/// </summary>
	public void Init(Vector3 initialPosition, Vector3 initialForce)
	{
		SetInitialValues(initialPosition, initialForce);
		FindOwnerTank();
		Simulate();
	}
	#endregion

	#region Getters

	public float GetSimulatedShotTime()
	{
		return simulatedShotTime;
	}

	public float GetSimulatedTrailLength()
	{
		return simulatedTrailLength;
	}

	#endregion

	/// <summary>
	/// Restarts only the BulletOrbitTime countdown; the switch counting in CheckOrbit is untouched.
	/// </summary>
	public void ResetOrbitTime()
	{
		timeFromAwake = 0.0f;
	}

    #region Events
	/// <summary>
	/// Works in two passes. First, each touched collider is resolved to a WorldObject on itself or
	/// up to three parents, and each object gets OnBulletHitAndExplosion at most once. Second,
	/// every map object not hit directly and within ExplosionDistance gets OnBulletExplosion with
	/// falloff and the current height. Obstacles in that second pass are damaged only by grenades.
	/// The flags are cleared first so an earlier explosion's obstacle doesn't carry over.
	/// </summary>
	protected void SendExplosionEvent()
	{
        wasObstacleHit = false;
        hitObstacle = null;
        List<WorldObject> objectsSentToExplode = new List<WorldObject>();
		foreach (Collider col in inCollision)
		{
            WorldObject worldObject = col.GetComponent<WorldObject>();

            if (worldObject == null && col.transform.parent != null)
            {
                worldObject = col.transform.parent.GetComponent<WorldObject>();
            }

            if (worldObject == null && col.transform.parent != null && col.transform.parent.transform.parent != null)
            {
                worldObject = col.transform.parent.transform.parent.GetComponent<WorldObject>();
            }

            if (worldObject == null && col.transform.parent != null && col.transform.parent.transform.parent != null && col.transform.parent.transform.parent.transform.parent != null)
            {
                worldObject = col.transform.parent.transform.parent.transform.parent.GetComponent<WorldObject>();
            }           

            // Tutorial feedback runs once per entry in inCollision, so a bullet with several
            // contacts sends several notifications.
            if (worldObject != null && TutorialMode.IsTutorial && worldObject is Tree)
            {
                if (TutorialMode.State == TutorialState.SHOT_BASE_2 || TutorialMode.State == TutorialState.SHOT_DISINTEGRATOR)
                {
                    (MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifyHitTree(this is DisintegratorShotBullet);
                }
            }
            else if (TutorialMode.IsTutorial)
            {
                if (TutorialMode.State == TutorialState.SHOT_BASE_2 || TutorialMode.State == TutorialState.SHOT_DISINTEGRATOR)
                {
                    (MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifyMiss(this is DisintegratorShotBullet);
                }
            }

            #region Tutorial Base Shot1 Notification

            if (TutorialMode.IsTutorial && TutorialMode.State == TutorialState.SHOT_BASE_1)
            {
                if (worldObject != null && worldObject is Tree)
                {
                    (MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifyBaseShot1Explosion(true);
                }
                else
                {
                    (MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifyBaseShot1Explosion(false);
                }
            }

            #endregion

            // objectsSentToExplode also excludes these objects from the blast-radius pass below,
            // so a direct hit is not damaged a second time by radius.
            if (worldObject != null && !objectsSentToExplode.Contains(worldObject))
            {
                LastHitObject = worldObject;

                // Both branches notify in the same way. Obstacles also set wasObstacleHit, which
                // DoExplode later passes to ExplosionAnimation.StartAnimation.
                if (worldObject is Stone || worldObject is Wall || worldObject is Tree || worldObject is Tower)
                {
                    wasObstacleHit = true;
                    hitObstacle = worldObject as Obstacle;

                    worldObject.OnBulletHitAndExplosion(this);
                }
                else
                {
                    worldObject.OnBulletHitAndExplosion(this);
                }

                objectsSentToExplode.Add(worldObject);
            }
		}
		foreach (WorldObject worldObject in Map.Instance.GetAllWorldObjects())
		{
            if (!objectsSentToExplode.Contains(worldObject))
            {         
                float distanceToObject = GetDistanceToWorldObject(worldObject);
                if (distanceToObject <= ExplosionDistance)
                {
                        // Obstacles in range always become hitObstacle without setting
                        // wasObstacleHit; only the two grenade types also send them
                        // OnBulletExplosion.
                        if (worldObject is Stone || worldObject is Wall || worldObject is Tree || worldObject is Tower)
                        {
                            hitObstacle = worldObject as Obstacle;

                            if (this is GrenadeRegularShotBullet || this is GrenadeShotBullet)
                            {
                                worldObject.OnBulletExplosion(this, GetExplosionPower(distanceToObject), GetExplosionHeight());
                            }
                        }
                        else
                        {
                            worldObject.OnBulletExplosion(this, GetExplosionPower(distanceToObject), GetExplosionHeight());
                        }
                }
            }
		}
	}
	#endregion

	#region Explosion
    /// <summary>
    /// Checks only each touched collider itself for a Planet component, not its parents.
    /// </summary>
    protected bool CheckPlanetHit()
    {
        foreach (Collider col in inCollision)
        {
            Planet planet = col.GetComponent<Planet>();
            if (planet != null)
            {
                 return true;
            }
        }
        return false;
    }
	
	/// <summary>
	/// Linear falloff, clamped from below by PowerMin. With ExplosionDistance 2, PowerMax 40 and
	/// PowerMin 10, a distance of 0.5 gives 1.5/2*40 = 30. A distance of 1.8 gives 4, which is
	/// raised to 10.
	/// </summary>
	protected virtual float GetExplosionPower(float distance)
	{
		float power = (ExplosionDistance - distance) / ExplosionDistance * PowerMax;

		if (power < PowerMin)
		{
			power = PowerMin;			
		}

		return power;
	}

	/// <summary>
	/// Height above the surface: distance from the planet centre minus the radius, negative when
	/// the bullet is inside that radius.
	/// </summary>
	protected float GetExplosionHeight()
	{
		return Vector3.Distance(Map.Instance.Planet.transform.position, transform.position) - Map.Instance.Planet.Radius;
	}

	/// <summary>
	/// Only the receiver's own component is checked, not its parents.
	/// </summary>
	protected void SendBounceEvent(GameObject receiver)
	{
		WorldObject worldObject = receiver.GetComponent<WorldObject>();
		if (worldObject != null)
		{
			worldObject.OnBulletBounce(this);
		}
	}

    #endregion


    #region Explode and Collision

    /// <summary>
    /// Explosion events go out first so that wasObstacleHit is set before the animation starts with
    /// it. On a planet hit, the mud and grass effects spawn at z -0.3 facing -z, with their up axis
    /// pointing away from the planet centre. Without an ExplosionAnimation component the finish
    /// runs at once.
    /// </summary>
    protected virtual void DoExplode()
	{
		SendExplosionEvent();

		PlayExplodeSound();

        #region Show Explosion Animation
        bool onPlanet = CheckPlanetHit();
        if (onPlanet)
        {
            Map.Instance.Environment.Sun.ChangeState(SunState.Miss);
            Vector3 dirToPlanet = Map.Instance.Planet.transform.position - transform.position;
            Vector3 effectPosition = new Vector3(transform.position.x, transform.position.y, -0.3f);
            Quaternion effectRotation = Quaternion.identity;
            effectRotation.SetLookRotation(new Vector3(0, 0, -1), -dirToPlanet);
            Instantiate(planetHitParticleSystemMudPrefab, effectPosition, effectRotation);
            Instantiate(planetHitParticleSystemGrassPrefab, effectPosition, effectRotation);
        }
        #endregion

        ExplosionAnimation explosionAnimation = GetComponent<ExplosionAnimation>();
        if (explosionAnimation != null)
        {
            explosionAnimation.StartAnimation(wasObstacleHit, OnExplosionAnimationFinished);
        }
        else
        {
            OnExplosionAnimationFinished();
        }
    }

    protected void NotifyExplosion()
    {
        if (OnExplosion != null)
        {
            OnExplosion(this);
        }
    }

	protected void NofityFinish()
	{
		if (OnFinish != null)
		{
			OnFinish(this);
		}
	}

	/// <summary>
	/// Only the first counted collision explodes; later contacts are ignored unless a subclass
	/// overrides this.
	/// </summary>
	protected virtual void OnCollision(Collision collision, int collisionNumber)
	{
		if (collisionNumber == 1)
		{
			Explode();
		}				
	}

    /// <summary>
    /// Explode runs first, so the orbit task is cancelled and the bullet is stopped before the sun
    /// and the tutorial are told it missed.
    /// </summary>
    protected virtual void OnOrbitDetected()
    {
        Explode();
        Map.Instance.Environment.Sun.ChangeState(SunState.Miss);

        #region Tutorial
        if (TutorialMode.IsTutorial && TutorialMode.State == TutorialState.SHOT_BASE_1)
        {
            (MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifyBaseShot1Explosion(false);
        }
        
        if (TutorialMode.IsTutorial)
        {
            if (TutorialMode.State == TutorialState.SHOT_BASE_2 || TutorialMode.State == TutorialState.SHOT_DISINTEGRATOR)
            {
                (MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifyMiss(this is DisintegratorShotBullet);
            }
        }
        #endregion
    }
    #endregion
	
	/// <summary>
	/// State for the radial direction tracking in CheckOrbit; a previousDistanceFromCenter of 0
	/// means no sample has been taken yet.
	/// </summary>
	private enum BulletDirection{UP, DOWN, NONE}
	private BulletDirection previousDirection = BulletDirection.NONE;
	private int switches = 0;
	private float previousDistanceFromCenter = 0;

	/// <summary>
	/// Applies a pull of constant size toward the planet centre on each physics step, whatever the
	/// distance.
	/// </summary>
	private void ApplyGravity()
	{		
		float gravity = Balance.CurrentBalance.Gravity;
		rigidbody.AddForce(gravity * (Map.Instance.Planet.transform.position - transform.position).normalized);
	}

	/// <summary>
	/// An orbit shows up as the distance to the planet centre changing direction. Moving out, then
	/// in, then out again is two switches and schedules OnOrbitDetected for 0.2 s later. Each
	/// further switch cancels that task and schedules a new one, so the task fires once 0.2 s pass
	/// without a switch, unless Explode cancels it. Separately, any bullet older than
	/// BulletOrbitTime counts as orbiting, including the excluded types.
	/// </summary>
	private void CheckOrbit()
	{

        // since grenades have attribute of dumping up and orbital ignorance
        // we have to exclude them from orbit counting

        if (!(this is GrenadeRegularShotBullet) && 
            !(this is GrenadeShotBullet) &&
            !(this is SeedShotBullet) &&
            !(this is MineShotBullet))
        {
            float currentDistanceFromCenter = (Map.Instance.Planet.transform.position - transform.position).magnitude;        
            if (previousDistanceFromCenter != 0)
            {
                BulletDirection currentDirection;
                // Equal distances count as UP, so a bullet at rest never registers a switch.
                if (currentDistanceFromCenter >= previousDistanceFromCenter){ currentDirection = BulletDirection.UP; }
                else { currentDirection = BulletDirection.DOWN; }

                if (previousDirection != BulletDirection.NONE && previousDirection != currentDirection)
                {
                    switches++;
                    if (switches > 1)
                    {
                        // The task is scheduled again on every further sign change, replacing the
                        // previously scheduled one.
                        if (switches > 2)
                        {
                            Scheduler.Instance.CancelTask(orbitTaskId);
                        }
                        orbitTaskId = 
                            Scheduler.Instance.AddTask(0.2f, ()=>{wasOrbitDetected = true; 
                                                                  OnOrbitDetected();});
                    }
                }
                previousDirection = currentDirection;
            }

            previousDistanceFromCenter = currentDistanceFromCenter;
        }

        if (ShouldCheckOrbit && !wasOrbitDetected)
        {
            timeFromAwake += Time.deltaTime;
            if (timeFromAwake > Balance.CurrentBalance.BulletOrbitTime)
            {
                wasOrbitDetected = true;
                OnOrbitDetected();
            }           
        }        
	}

    /// <summary>
    /// When PowerMax is 0 the modifier is skipped. Otherwise both limits shift by the same amount,
    /// so 30/10 with a modifier of 5 become 35/15. Each call adds the modifier again, so it must
    /// run once per bullet, as Init does.
    /// </summary>
    public void FindOwnerTank()
    {
		tank = Map.Instance.CurrentTank;

		if (PowerMax != 0)
		{
			PowerMax += tank.PowerModifier;
			PowerMin += tank.PowerModifier;
		}
    }

	private void SetInitialValues(Vector3 initialPosition, Vector3 initialForce)
	{
		this.initialForce = initialForce;
		transform.position = initialPosition;	
		rigidbody.AddForce(initialForce);	
	}

	/// <summary>
	/// Only the trail length and the end position are kept; the returned point list and hitTank are
	/// discarded. The shot time is the trail length divided by the magnitude of the trail's end
	/// position.
	/// </summary>
	private void Simulate()
	{
		bool hitTank;

		Vector3 trailPosition;
		Vector3 trailVelocity;

		LinkedList<Vector3> newWay = tank.CountLine(initialForce, transform.position, rigidbody.velocity, 250.0f, out trailPosition, out trailVelocity, out simulatedTrailLength, out hitTank);
		simulatedShotTime = simulatedTrailLength / trailPosition.magnitude;
	}

    /// <summary>
    /// Compares angles around the planet. The bullet's angle is the argument of its offset from the
    /// planet centre, the object's angle is its Position, and CircleHelper.GetDistance gives the
    /// separation that ExplosionDistance is tested against.
    /// </summary>
    protected float GetDistanceToWorldObject(WorldObject wObject)
    {
        float objectPosition = wObject.Position;
        float bulletPosition = (Complex.FromCartesian(transform.position) - Complex.FromCartesian(Map.Instance.Planet.transform.position)).Argument;

        return CircleHelper.GetDistance(objectPosition, bulletPosition);
    }

    /// <summary>
    /// Disabling the component stops FixedUpdate, which ends gravity and orbit checks. The child
    /// named Sprite must exist, and the sleeping rigidbody and disabled collider prevent further
    /// contacts.
    /// </summary>
    protected void TurnOff()
    {
        enabled = false;
		transform.FindChild("Sprite").renderer.enabled = false;
        rigidbody.Sleep();
        collider.enabled = false;
    }

	/// <summary>
	/// While a life bar animation is pending, destruction and OnFinish are held back.
	/// NotifyLifeBarAnimationEnd only clears the flag, so this method must be called again to
	/// finish. Unity defers Destroy to the end of the frame, so OnFinish still receives a live
	/// object.
	/// </summary>
	public void OnExplosionAnimationFinished()
	{
        IsExplosionAnimationFinished = true;

        if (waitForLifeBarAnimationEnd)
        {
            return;
        }
        
        if (gameObject != null)
        {
            Destroy(gameObject);
        }

		NofityFinish();
	}

    private bool waitForLifeBarAnimationEnd = false;
	private int orbitTaskId;

	/// <summary>
	/// Must be called before the explosion animation ends for OnExplosionAnimationFinished to hold
	/// back destruction.
	/// </summary>
	public void NotifyTankWasShot()
	{
		waitForLifeBarAnimationEnd = true;
	}

	public void NotifyLifeBarAnimationEnd()
	{
		waitForLifeBarAnimationEnd = false;
	}

    public bool WaitingForLifeBarAnimationEnd()
    {
        return waitForLifeBarAnimationEnd;
    }

    #region Animations
	/// <summary>
	/// Rotates the Sprite child by a fixed step on each call. Subclasses call it every unpaused
	/// physics step, so the speed follows the physics rate.
	/// </summary>
	protected void Swirl()
	{
        gameObject.transform.FindChild("Sprite").transform.RotateAroundLocal(Vector3.back, Balance.CurrentBalance.BulletSwirlSpeed);
	}
	#endregion
    
	#region Sounds
	/// <summary>
	/// Setting the public PlayBoomSound to false on an instance silences the Boom sound.
	/// </summary>
	protected void PlayExplodeSound()
	{
        if (PlayBoomSound)
		    SoundManager.Instance.PlaySound("Boom");
	}

	#endregion
	
    #region Prefabs

    /// <summary>
    /// Loaded in Awake and spawned by the base DoExplode on planet hits; overrides that don't call
    /// it never use them.
    /// </summary>
    private GameObject planetHitParticleSystemGrassPrefab;
    private GameObject planetHitParticleSystemMudPrefab;

    #endregion

    public bool PlayBoomSound = true;
}
