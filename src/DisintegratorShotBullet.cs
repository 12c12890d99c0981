/*
 * A swirling shot that sends explosion events but plays no explosion animation. A directly hit
 * obstacle starts its disintegration animation, and the finish is scheduled three seconds later
 * through the scheduler.
 */
using UnityEngine;

public class DisintegratorShotBullet : Bullet {

    public static DisintegratorShotBullet Create(Vector3 position, Vector3 initialForce)
    {
        return Create("DisintegratorShotBullet", position, initialForce) as DisintegratorShotBullet;
    }

    protected override void LoadBalance()
    {
        rigidbody.mass = Balance.CurrentBalance.DisintegratorMass;
        PowerMax = Balance.CurrentBalance.DisintegratorPowerMax;
        PowerMin = Balance.CurrentBalance.DisintegratorPowerMin;
        ExplosionDistance = Balance.CurrentBalance.DisintegratorExplosionDistance;
    }
	
	public void FixedUpdate()
	{
		if (GameManager.IsGamePaused)
		{
			return;
		}

		base.FixedUpdate();
		Swirl();			
	}

    protected override void DoExplode()
    {
        SendExplosionEvent();

        bool onPlanet = CheckPlanetHit();
        if (onPlanet)
        {
            Map.Instance.Environment.Sun.ChangeState(SunState.Miss);
        }

        // hitObstacle is the last obstacle SendExplosionEvent assigned, which may come from the
        // blast-radius pass rather than the contact.
        if (wasObstacleHit)
        {
            hitObstacle.StartDesintegrationAnimation(this);
        }

		Scheduler.Instance.AddTask(3.0f, () => OnExplosionAnimationFinished());
    }
}
