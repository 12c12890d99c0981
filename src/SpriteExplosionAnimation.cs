/*
 * Plays a scaled sprite explosion at this object's x and y, sized from the bullet's explosion
 * distance when one is attached. After ExplosionTime it destroys the effect and calls onFinish.
 */
using UnityEngine;

public class SpriteExplosionAnimation : ExplosionAnimation
{
	private GameObject explosion;
	public GameObject ExplosionPrefab;
	public float ExplosionTime = 1.2f;
	public float AdditionalScale = 1f;
	
	public override void StartAnimation(bool hitObstacle, ActionDelegate onFinish)
	{
		// Prefers the quality-specific asset by prefab name. If that cannot be loaded, the
		// serialized prefab is used.
		GameObject qualityPrefab = AssetQualityManager.Instance.Load<GameObject>("Prefabs/Effects/" + ExplosionPrefab.name);
		explosion = (qualityPrefab != null) ? Instantiate(qualityPrefab) as GameObject : null;
		
		if (explosion == null)
		{
			explosion = Instantiate(ExplosionPrefab) as GameObject;
		}
		
		// Keeps the effect's own z, so its depth comes from the prefab.
		explosion.transform.position = new Vector3(transform.position.x, transform.position.y, explosion.transform.position.z);
				
        Bullet bullet = gameObject.GetComponent("Bullet") as Bullet;
		
		float distanceScale = 1.0f;
		
		if(bullet != null)
		{
			distanceScale = bullet.ExplosionDistance;
            if (bullet is NukeShotBullet)
            {
                distanceScale *= 2f;
                Vector3 delta = (Map.Instance.Planet.transform.position - this.transform.position);
                // Rotates the nuke effect to face away from the planet center. Directly above the
                // center, delta points down, atan2 gives −90°, and adding 90 leaves the effect
                // unrotated.
                explosion.transform.rotation = Quaternion.Euler(new Vector3(0,0,Mathf.Atan2(delta.y, delta.x) * 180f / Mathf.PI + 90f));
            }
		}		
		
		// Scale is ExplosionDistance × BulletExplosionScaleFactor × AdditionalScale, with the
		// distance counted as 1 when no Bullet is attached.
		explosion.transform.localScale = new Vector3(distanceScale * Balance.CurrentBalance.BulletExplosionScaleFactor * AdditionalScale, distanceScale * Balance.CurrentBalance.BulletExplosionScaleFactor * AdditionalScale, transform.localScale.z);
		
		tk2dAnimatedSprite anim = explosion.GetComponent("tk2dAnimatedSprite") as tk2dAnimatedSprite;
		anim.Play();
		
		Scheduler.Instance.AddTask(ExplosionTime, delegate
		{
			Destroy(explosion);
			
			if(onFinish != null)
			{
				onFinish.Invoke();
			}
		});
	}
}
