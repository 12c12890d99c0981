/*
 * Swirling shot set up from the MegaShot balance values. Collision, explosion and orbit handling
 * all come from Bullet, and FixedUpdate adds the sprite swirl after the base step.
 */
using UnityEngine;

public class MegaShotBullet : Bullet {

    public static MegaShotBullet Create(Vector3 position, Vector3 initialForce)
    {
        return Create("MegaShotBullet", position, initialForce) as MegaShotBullet;
    }

    protected override void LoadBalance()
    {
        rigidbody.mass = Balance.CurrentBalance.MegaShotMass;
        PowerMax = Balance.CurrentBalance.MegaShotPowerMax;
        PowerMin = Balance.CurrentBalance.MegaShotPowerMin;
        ExplosionDistance = Balance.CurrentBalance.MegaShotExplosionDistance;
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
	
}
