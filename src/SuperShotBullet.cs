/*
 * A super shot bullet that loads its mass, power and explosion radius from balance. On each
 * unpaused physics step it runs the base update followed by Swirl.
 */
using UnityEngine;

public class SuperShotBullet : Bullet
{
	public static SuperShotBullet Create(Vector3 position, Vector3 initialForce)
	{
		return Bullet.Create("SuperShotBullet", position, initialForce) as SuperShotBullet;
	}
	
	protected override void LoadBalance()
	{
		rigidbody.mass = Balance.CurrentBalance.SuperShotMass;
		PowerMax = Balance.CurrentBalance.SuperShotPowerMax;
		PowerMin = Balance.CurrentBalance.SuperShotPowerMin;
		ExplosionDistance = Balance.CurrentBalance.SuperShotExplosionDistance;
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
