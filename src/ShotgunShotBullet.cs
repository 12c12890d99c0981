/*
 * A shotgun bullet that hits the public target wObject, which no collision hook here sets;
 * DoExplode resolves the hit when called. A null target sets the sun to its miss state. Obstacles
 * and other objects receive hit calls, and then either the explosion animation or a half-second
 * delay leads to OnExplosionAnimationFinished. GetNearestObstacle finds the closest object in
 * range along a direction from the current tank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ShotgunShotBullet : Bullet
{
	public WorldObject wObject = null;
	private bool shotActive = true;
	
	public static ShotgunShotBullet Create(Vector3 position, Vector3 initialForce)
	{
		return Bullet.Create("ShotgunShotBullet", position, initialForce) as ShotgunShotBullet;
	}
	
	protected override void LoadBalance()
	{
		PowerMax = Balance.CurrentBalance.ShotgunDamage;
		PowerMin = Balance.CurrentBalance.ShotgunDamage;
		ExplosionDistance = 0.3f;
	}
	
	protected override void DoExplode()
	{
		bool hitMainTank = false;
				
		if (wObject == null)
			hitMainTank = true;
		
		if ( !hitMainTank && (
			wObject is Stone ||
			wObject is Wall ||
			wObject is Tree ||
			wObject is Tower))
		{
			wasObstacleHit = true;

			hitObstacle = wObject as Obstacle;
			
			Vector3 explosionPosition = this.transform.position;
			
			(wObject as Obstacle).RunObstacleHitAnimation(explosionPosition, true, 
				delegate
				{
					wObject.OnBulletHitAndExplosion(this);
				});
		}
		else
		if(!hitMainTank)
		{
			wObject.OnBulletHitAndExplosion(this);
		}
		
		if(hitMainTank)
		{
			Map.Instance.Environment.Sun.ChangeState(SunState.Miss);			
		}
		else
		{
			float distance = GetDistanceToWorldObject(wObject);
			if(wObject is Obstacle)
			{
				wObject.OnBulletExplosion(this, GetExplosionPower(distance), GetExplosionHeight());
			}
		}
		
		SpriteExplosionAnimation anim = GetComponent<SpriteExplosionAnimation>();
		
		if(anim != null && !hitMainTank)
		{
			anim.StartAnimation(wasObstacleHit, new ActionDelegate(OnExplosionAnimationFinished));
		}
		else
		{
			// With no target or no sprite animation, finishing waits 0.5 s instead.
			Scheduler.Instance.AddTask(0.5f, delegate{
				OnExplosionAnimationFinished();
			});
		}
	}
	
	public void OnCollisionEnter(Collision collision)
	{
	}
	
	public void OnCollisionExit(Collision collision)
	{
	}
	
	protected override void OnCollision(Collision collision, int collisionNumber)
	{
	}
	
	public WorldObject GetNearestObstacle(RotateDirection dir, bool treatFireAsObstacle)
	{
		WorldObject nearestObstacle = null;
		// The range starts at ShotgunRangeDegrees converted to radians, so 30 gives π/6 ≈ 0.52.
		// Each nearer object shrinks it, so only strictly closer objects replace the current one.
		// The result is null when nothing is in range.
		float closestDistance = Mathf.PI * Balance.CurrentBalance.ShotgunRangeDegrees/180;
		
		WorldObject[] wObjects = Map.Instance.GetAllWorldObjects();
		
		foreach (WorldObject wObject in wObjects)
		{
			if ((wObject == Map.Instance.CurrentTank) || (wObject is Bridge) || (!treatFireAsObstacle && wObject is Fire))
				continue;
			

			float distance = CircleHelper.GetDistance(Map.Instance.CurrentTank.Position, wObject.Position, dir);
						
			if (distance < closestDistance)
			{
				closestDistance = distance;
				nearestObstacle = wObject;
			}
		}
		
		return nearestObstacle;
	}
}
