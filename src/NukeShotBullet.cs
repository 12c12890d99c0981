/*
 * Nuclear shell that carries a smoke trail as a child and points its right axis along its motion
 * on each physics step. Its DoExplode hides the smoke, plays FinalBoom and starts the explosion
 * animation on every world and independent object within ExplosionDistance. It does this without
 * SendExplosionEvent, then takes the shared animation and finish path.
 */
using UnityEngine;

public class NukeShotBullet : Bullet
{
    private Vector3 previousPosition;

	private GameObject nukeShotSmokeParticlePrefab;
	private GameObject nukeShotParticleSystem;

    public static NukeShotBullet Create(Vector3 position, Vector3 initialForce, float angle)
	{
        // Rotation and smoke are set after the base Create, so Init and Simulate run before either
        // exists.
        NukeShotBullet nukeShotBullet = Create("NukeShotBullet", position, initialForce) as NukeShotBullet;
		nukeShotBullet.transform.localRotation = Quaternion.Euler(0, 0, angle);
		nukeShotBullet.InitParticleSystem();	
		return nukeShotBullet;
	}

    protected override void LoadBalance()
    {
        rigidbody.mass = Balance.CurrentBalance.NukeShotMass;
        ExplosionDistance = Balance.CurrentBalance.NukeShotExplosionDistance;
        PowerMax = Balance.CurrentBalance.NukeShotPowerMax;
        PowerMin = Balance.CurrentBalance.NukeShotPowerMin;
    }
	
    protected override void DoExplode()
    {        
		StartNukeExplode();

        #region Show Explosion Animation
       bool onPlanet = CheckPlanetHit();
       if (onPlanet)
       {
           Map.Instance.Environment.Sun.ChangeState(SunState.Miss);
       }

		ExplosionAnimation explosionAnimation = GetComponent<ExplosionAnimation>();
		if (explosionAnimation != null)
		{
			// wasObstacleHit stays false on this path, because only SendExplosionEvent writes it.
			explosionAnimation.StartAnimation(wasObstacleHit, OnExplosionAnimationFinished);
		}
		else
		{
			OnExplosionAnimationFinished();
		}
        #endregion

		
    }

	public void FixedUpdate()
	{
		if (GameManager.IsGamePaused)
		{
			return;
		}

		base.FixedUpdate();
		RotateBullet();			
	}
	
	protected void RotateBullet()
	{
		// The heading comes from the displacement since the last step; the first call measures
		// from the zero vector that previousPosition starts with.
		transform.right = (transform.position - previousPosition).normalized;
		previousPosition = transform.position;
	}
	
	private void StartNukeExplode()
    {
        if (nukeShotParticleSystem != null)
        {
            nukeShotParticleSystem.SetActiveRecursively(false);
        }

        SoundManager.Instance.PlaySound("FinalBoom");
        
        HitNearWorldObjects();
    }
    
	/// <summary>
	/// Same angular measure as Bullet's. This declaration hides the base one rather than overriding
	/// it, so Bullet's own code keeps using its version.
	/// </summary>
	protected float GetDistanceToWorldObject(WorldObject wObject)
	{
		float planetPosition = wObject.Position;
		float bulletPosition = (Complex.FromCartesian(transform.position) - Complex.FromCartesian(Map.Instance.Planet.transform.position)).Argument;
		
		return CircleHelper.GetDistance(planetPosition, bulletPosition);
	}
	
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
	/// Objects in range only get their explosion animation; no damage is sent. Each of the two
	/// lists is checked on its own.
	/// </summary>
	private void HitNearWorldObjects()
	{
		foreach (WorldObject worldObject in Map.Instance.GetAllWorldObjects())
		{
			float distanceToObject = GetDistanceToWorldObject(worldObject);
			if (distanceToObject <= ExplosionDistance)
			{
				worldObject.RunExplosionAnimation(this);
			}
		}
		
		foreach (IndependentObject indepObject in Map.Instance.GetAllIndependentObjects())
		{
			float distanceToObject = GetDistanceToWorldObject(indepObject);
            if (distanceToObject <= ExplosionDistance)
			{
				indepObject.RunExplosionAnimation(this);
			}
		}
	}
	
	public void InitParticleSystem()
	{
		nukeShotSmokeParticlePrefab = (GameObject) Resources.Load("Low/Prefabs/Effects/NukeSmokeParticle");
		// The smoke spawns at z 0.3 and is parented to the bullet, so it follows the bullet until
		// StartNukeExplode deactivates it.
		Vector3 position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, 0.3f);
		nukeShotParticleSystem = (GameObject) Instantiate(nukeShotSmokeParticlePrefab, position, Quaternion.identity);
		nukeShotParticleSystem.transform.parent = this.gameObject.transform;
	}
}
