/*
 * Bouncing grenade that explodes and leaves a Fire world object at its angle when it stops near
 * the surface. Stopping off the planet and away from the surface gives a plain explosion instead.
 */
using UnityEngine;

public class GrenadeShotBullet : BouncingBullet
{
    public static GrenadeShotBullet Create(Vector3 position, Vector3 initialForce)
    {
        return Create("GrenadeShotBullet", position, initialForce) as GrenadeShotBullet;
    }

    protected override void LoadBalance()
    {
        rigidbody.mass = Balance.CurrentBalance.GrenadeShotMass;
        PowerMax = Balance.CurrentBalance.GrenadeShotPowerMax;
        PowerMin = Balance.CurrentBalance.GrenadeShotPowerMin;
        ExplosionDistance = Balance.CurrentBalance.GrenadeShotExplosionDistance;
    }
	
    protected override void BounceStop(float distanceFromPlanet, bool onPlanet)
	{
        // This groups as (!onPlanet && off by more than 0.5) || distance 0. Off the planet with
        // radius 10, a stop at 10.7 explodes plainly, while one at 10.3 still leaves fire.
        if (!onPlanet && Mathf.Abs(distanceFromPlanet - Map.Instance.Planet.Radius) > 0.5f || distanceFromPlanet == 0)
		{
			Explode();
			return;
		}

		ExplodeAndLeaveFire();
	}	

    /// <summary>
    /// Unlike Explode, this raises no OnExplosion and shakes no camera. Events go out before the
    /// animation so wasObstacleHit is set, and LeaveFire runs after the animation and then finishes
    /// the bullet.
    /// </summary>
    private void ExplodeAndLeaveFire()
    {
        TurnOff();
        PlayExplodeSound();
        SendExplosionEvent();

        ExplosionAnimation explosionAnimation = GetComponent<ExplosionAnimation>();
        if (explosionAnimation != null)
        {
            explosionAnimation.StartAnimation(wasObstacleHit, LeaveFire);
        }
        else
        {
            LeaveFire();
        }
    }

    private void LeaveFire()
    {
         Vector3 planarPosition = new Vector3(transform.position.x, transform.position.y, 0);
         Complex complexVector = Complex.FromCartesian(planarPosition);

         FireData fireData = new FireData();         
         fireData.Position = complexVector.Argument;
         // The turn count is truncated to an int.
         fireData.Life = (int)Balance.CurrentBalance.GrenadeFireLifeInTurns;

		 Fire fire = (Fire) fireData.ToObject();
         fire.AfterCreate();
         Map.Instance.AddWorldObject(fire);

         OnExplosionAnimationFinished();
    }
}
