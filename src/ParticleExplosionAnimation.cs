/*
 * Explosion animation that spawns ExplosionPrefab at the bullet's position, then after
 * ExplosionTime seconds destroys it and calls onFinish. hitObstacle isn't used.
 */
using UnityEngine;

public class ParticleExplosionAnimation : ExplosionAnimation 
{
	private GameObject explosion;
	public GameObject ExplosionPrefab;
	public float ExplosionTime = 1.0f;

    public override void StartAnimation(bool hitObstacle,  ActionDelegate onFinish)
	{
		explosion = Instantiate(ExplosionPrefab) as GameObject;

		explosion.transform.position = transform.position;

        Scheduler.Instance.AddTask(ExplosionTime, 
		                           () => { Destroy(explosion); 
				                           if (onFinish != null) { onFinish(); }});		
	}
}
