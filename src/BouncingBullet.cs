/*
 * Base class for bullets that bounce until they either come to rest or go into orbit. Each
 * unpaused physics step runs the bullet update, Swirl and CheckStop, and collisions add to the
 * bounce count and reset the orbit timer. Once bounceStop is set, all of these stop, BounceStop
 * lets subclasses react, and the sun's face is updated.
 */
using System;
using UnityEngine;

public abstract class BouncingBullet : Bullet
{
	private int bounceCount;
	private float lastDistanceFromPlanetCenter;
	private bool bounceStop;
	private int schedulerId = -1;

	Vector3 explodePosition = Vector3.zero;

	protected BouncingBullet() : base() 
	{
	}
	
	public void FixedUpdate()
	{
		if (GameManager.IsGamePaused)
			return;

		if (!bounceStop)
		{
			base.FixedUpdate();
			Swirl();
			CheckStop();
		}
	}
	
	protected override void OnCollision(Collision collision, int collisionNumber)
	{
		if (!bounceStop)
		{
			bounceCount += collisionNumber;
			ResetOrbitTime();
		}
	}
	
	protected override void OnOrbitDetected()
	{
		bounceStop = true;
		BounceStop(0f, CheckPlanetHit());
		Map.Instance.Environment.Sun.ChangeState(SunState.Miss);
	}
	
	protected void CheckStop()
	{
		// The distance to the planet centre is compared with the previous step's value; a change
		// under 0.001 means the bullet has settled.
		float distanceChange = Mathf.Abs(lastDistanceFromPlanetCenter - (Map.Instance.Planet.transform.position - transform.position).magnitude);
		
		lastDistanceFromPlanetCenter = (Map.Instance.Planet.transform.position - transform.position).magnitude;

		if (distanceChange < 0.001f)
		{
			transform.rigidbody.freezeRotation = true;
		}

		if (distanceChange < 0.001)
		{
			// A slow bullet that is still touching something is stopped 0.2 s later, and
			// schedulerId keeps a second stop from being queued.
			if (transform.rigidbody.velocity.magnitude < 0.3f && inCollision.Count > 0 && schedulerId == -1)
			{
				schedulerId = Scheduler.Instance.AddTask(0.2f, delegate () {
					BounceStop(lastDistanceFromPlanetCenter, CheckPlanetHit());
					bounceStop = true;
					Map.Instance.Environment.Sun.ChangeState(SunState.FollowTank);
				});
			}
		}

		// A later move of 0.006 or more cancels the pending stop, so a bullet that only paused
		// mid-bounce keeps flying.
		if (schedulerId > 0 && distanceChange >= 0.006)
		{
			Scheduler.Instance.CancelTask(schedulerId);
			schedulerId = -1;
		}
	}

	protected virtual void BounceStop(float distanceFromPlanet, bool onPlanet)
	{
	}
}
