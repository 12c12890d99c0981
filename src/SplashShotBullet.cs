/*
 * A splash shell that flies toward a target point and, once it starts moving away from it,
 * explodes and releases three small fragments there. The fragments' explosion and finish events
 * are counted. The shell's own OnExplosion and OnFinish fire only after all three have reported.
 */
using System;
using UnityEngine;

public class SplashShotBullet : Bullet
{
	/// <summary>
	/// These fields are static, so each Create overwrites the target point and fragment velocity
	/// that every SplashShotBullet instance reads.
	/// </summary>
	private static Vector3 velocityExplosion;
	private static Vector3 positionExplosion;
	private int smallExplosionCount = 0;
	private int smallFinishCount = 0;
	
	private float previousDistance = 0;
	private bool canExplode = false;
	private bool firstHalf = false;
	
	public static SplashShotBullet Create(Vector3 position, Vector3 initialForce, Vector3 explosionV, Vector3 explosionP)
	{
		SplashShotBullet bullet = Bullet.Create("SplashShotBullet", position, initialForce) as SplashShotBullet;		
		velocityExplosion = explosionV;
		positionExplosion = explosionP;
		
		return bullet;
	}
	
	protected override void LoadBalance()
	{
		rigidbody.mass =	Balance.CurrentBalance.SplashShotMass;
		PowerMax =			Balance.CurrentBalance.SplashShotPowerMax;
		PowerMin = 			Balance.CurrentBalance.SplashShotPowerMin;
		ExplosionDistance = Balance.CurrentBalance.SplashShotExplosionDistance;
	}
	
	public void FixedUpdate()
	{
		if (GameManager.IsGamePaused)
		{
			return;
		}
		
		base.FixedUpdate();
		
		Swirl();
        
		CheckExplosion();
	}
	
	public void Explode()
	{
		ExplosionAnimation anim = GetComponent<ExplosionAnimation>();
		PlayExplodeSound();
		
		if(anim != null)
		{
			anim.StartAnimation(wasObstacleHit, null);
		}
		
		TurnOff();
		// Destroy takes effect at the end of the frame, so CheckExplosion continues after Explode
		// returns.
		Destroy(gameObject);
	}
	
	private void CheckExplosion()
	{
		Vector3 bulletPoint = new Vector3(transform.position.x, transform.position.y, 0);
		Vector3 explosionPoint = new Vector3(positionExplosion.x, positionExplosion.y, 0);
		
		// A stored distance of 0 marks the first step, when there is nothing to compare.
		if (previousDistance != 0)
		{
			// The distance grew since the last step, so the closest approach has passed.
			if (((previousDistance - Mathf.Abs((bulletPoint-explosionPoint).magnitude)) < 0))
			{
				Explode();
				
				Vector3 initialPosition = new Vector3(positionExplosion.x, positionExplosion.y, transform.position.z);
				
				Bullet splashSmall1 = SmallSplashShotBullet.Create(initialPosition, velocityExplosion);
				// Each fragment's speed is the base velocity times 1 plus a percentage; with 0.25
				// the fragment moves 1.25 times as fast.
				Bullet splashSmall2 = SmallSplashShotBullet.Create(initialPosition, velocityExplosion + Balance.CurrentBalance.SplashCloserVelocityPercent * velocityExplosion);
				Bullet splashSmall3 = SmallSplashShotBullet.Create(initialPosition, velocityExplosion + Balance.CurrentBalance.SplashFurtherVelocityPercent * velocityExplosion);

				splashSmall1.FindOwnerTank();
				splashSmall2.FindOwnerTank();
				splashSmall3.FindOwnerTank();
				
				// The fragments ignore one another so they do not collide at their shared spawn
				// point.
				Physics.IgnoreCollision(splashSmall1.collider, splashSmall2.collider);
				Physics.IgnoreCollision(splashSmall1.collider, splashSmall3.collider);
				Physics.IgnoreCollision(splashSmall2.collider, splashSmall3.collider);
				
				
				// The counters are attached only when the shell has listeners, since they only
				// forward to them.
				if (OnExplosion != null)
				{
					splashSmall1.OnExplosion += OnSmallExplosion;
					splashSmall2.OnExplosion += OnSmallExplosion;
					splashSmall3.OnExplosion += OnSmallExplosion;
				}
				
				if (OnFinish != null)
				{
					splashSmall1.OnFinish += OnSmallFinish;
					splashSmall2.OnFinish += OnSmallFinish;
					splashSmall3.OnFinish += OnSmallFinish;
				}
				
				Map.Instance.Environment.Sun.ChangeState(SunState.FollowBullet, splashSmall3.transform);
			}
		}
		
		previousDistance = Mathf.Abs((bulletPoint-explosionPoint).magnitude);
	}
	
	private void OnSmallExplosion(Bullet bullet)
	{
		smallExplosionCount++;
        IndependentObject.RunAnimationIfNeeded(bullet, null);
		
		if (smallExplosionCount >= 3)
		{
			OnExplosion(this);
		}
	}
	
	private void OnSmallFinish(Bullet bullet)
	{
		smallFinishCount++;
		if (smallFinishCount >= 3)
		{
			// If the enemy's life bar is still animating on the player's turn, OnFinish waits for
			// that transform to report.
			if (Map.Instance.CurrentTank == Map.Instance.PlayerTank && Map.Instance.EnemyTank.IsLifeAnimating)
			{
				TransformManager.Instance.AddDelegateToTransform(Map.Instance.EnemyTank.LifeChangeTransformId,
					delegate(int id, GameObject obj, ITransform transform, TransformEventType t)
					{
						OnFinish(this);
					});
			}
			else
			{
				OnFinish(this);
			}
		}
	}
}
