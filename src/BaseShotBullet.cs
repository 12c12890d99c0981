/*
 * Defines the basic shot: Create builds it by name through Bullet.Create, LoadBalance reads its
 * mass, power range and explosion distance from the current balance, and FixedUpdate adds Swirl
 * while the game is running.
 */
using UnityEngine;

public class BaseShotBullet : Bullet 
{
	public static BaseShotBullet Create(Vector3 position, Vector3 initialForce)
	{
		return Bullet.Create("BaseShotBullet", position, initialForce) as BaseShotBullet;
	}

	protected override void LoadBalance()
	{
		rigidbody.mass = Balance.CurrentBalance.BaseShotMass;
		PowerMax = Balance.CurrentBalance.BaseShotPowerMax;
		PowerMin = Balance.CurrentBalance.BaseShotPowerMin;
		ExplosionDistance = Balance.CurrentBalance.BaseShotExplosionDistance;
	}

	public void FixedUpdate()
	{
		if (GameManager.IsGamePaused)
			return;

		base.FixedUpdate();

		Swirl();
	}
}
