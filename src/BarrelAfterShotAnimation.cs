/*
 * Shows an explosion sprite at InitialPosition when a shot ends and sizes it by the bullet's
 * explosion distance. A scheduler task destroys the sprite after ExplosionTime and then calls
 * onFinish.
 */
using UnityEngine;

public class BarrelAfterShotAnimation : ExplosionAnimation
{
	public GameObject ExplosionPrefab;
	public float ExplosionTime = 1f;

	public Vector3 InitialPosition = Vector3.zero;
	
	private GameObject explosion;

	public override void StartAnimation(bool hitObstacle, ActionDelegate onFinish)
	{
		explosion = GameObject.Instantiate(ExplosionPrefab) as GameObject;
		// Moving one unit lower in z puts the explosion in front of objects that sit at
		// InitialPosition's depth.
		explosion.transform.position = new Vector3(InitialPosition.x, InitialPosition.y, InitialPosition.z - 1);

		Bullet bullet = this.gameObject.GetComponent("Bullet") as Bullet;
		// A nuke shot always gets size 1, so it is 15 units wide; other bullets scale by
		// ExplosionDistance, so 0.5 gives 7.5.
		var explosionSize = bullet is NukeShotBullet ? 1f : bullet.ExplosionDistance;
		
		explosion.transform.localScale = new Vector3(explosionSize*15, explosionSize*15, base.transform.localScale.z);

		tk2dAnimatedSprite sprite = explosion.GetComponent("tk2dAnimatedSprite") as tk2dAnimatedSprite;
		sprite.Play();

		Scheduler.Instance.AddTask(ExplosionTime, delegate() {
			GameObject.Destroy(explosion);

			if (onFinish != null)
				onFinish();
		});
	}
}
