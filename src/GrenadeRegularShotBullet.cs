/*
 * Bouncing grenade set up from the regular-grenade balance values. When bouncing stops it explodes
 * in place through the base Explode path, whatever the distance or contact.
 */
using UnityEngine;

public class GrenadeRegularShotBullet : BouncingBullet
{
    public static GrenadeRegularShotBullet Create(Vector3 position, Vector3 initialForce)
    {
        return Create("GrenadeRegularShotBullet", position, initialForce) as GrenadeRegularShotBullet;
    }

    protected override void LoadBalance()
    {
        rigidbody.mass = Balance.CurrentBalance.GrenadeRegularMass;
        PowerMax = Balance.CurrentBalance.GrenadeRegularPowerMax;
        PowerMin = Balance.CurrentBalance.GrenadeRegularPowerMin;
        ExplosionDistance = Balance.CurrentBalance.GrenadeRegularExplosionDistance;
    }

    #region ALTERNATIVE CODE WITH EXPLOSION INSTEAD OF LEAVING REAL GRENADE ON THE PLANET
    protected override void BounceStop(float distanceFromPlanet, bool onPlanet)
	{
        // && binds before ||, so this reads: off the planet and more than 0.5 from the surface, or
        // a distance of exactly 0.
        if (!onPlanet && Mathf.Abs(distanceFromPlanet - Map.Instance.Planet.Radius) > 0.5f || distanceFromPlanet == 0)
		{
			Explode();
			return;
		}

        Explode();
	}
    #endregion
}
