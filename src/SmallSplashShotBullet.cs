/*
 * A small splash fragment created from a quality-specific prefab with its velocity set directly;
 * it explodes on its first collision.
 */
using UnityEngine;

public class SmallSplashShotBullet : Bullet
{
	public static SmallSplashShotBullet Create(Vector3 position, Vector3 initialVelocity)
	{
		GameObject bulletPrefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Bullets/SmallSplashShotBullet");
		
		GameObject bullet = Instantiate(bulletPrefab) as GameObject;
		bullet.transform.position = position;
		bullet.rigidbody.velocity = initialVelocity;
		
		return bullet.GetComponent<SmallSplashShotBullet>();
	}

	protected override void LoadBalance()
	{
		rigidbody.mass = Balance.CurrentBalance.SplashShotMass;
		PowerMax = Balance.CurrentBalance.SplashShotPowerMax;
		PowerMin = Balance.CurrentBalance.SplashShotPowerMin;
		ExplosionDistance = Balance.CurrentBalance.SplashShotExplosionDistance;
	}

	protected override void OnCollision(Collision collision, int collisionNumber)
	{
		// Only the first collision counts, and one with an object of the same name, such as a
		// sibling fragment from the same prefab, is ignored.
		if (collision.transform.name != transform.name && collisionNumber == 1)
		{
			Explode();
		}
	}
}
