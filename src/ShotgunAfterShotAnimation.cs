/*
 * Spawns an explosion sprite at a set position and rotation and plays it. After ExplosionTime
 * seconds it destroys the sprite and calls onFinish.
 */
using UnityEngine;


public class ShotgunAfterShotAnimation : ExplosionAnimation
{
	private GameObject explosion;
	public GameObject ExplosionPrefab;
	public float ExplosionTime = 1;
	public Vector3 InitialPosition = Vector3.zero;
	public Quaternion Rotation = Quaternion.identity;
	
	public override void StartAnimation(bool hitObstacle, ActionDelegate onFinish)
	{
		explosion = Instantiate(ExplosionPrefab) as GameObject;
		// Z is lowered by 0.02, and x and y are scaled to 10 while the z scale is copied from this
		// object.
		explosion.transform.position = new Vector3(InitialPosition.x, InitialPosition.y, InitialPosition.z - 0.02f);
		explosion.transform.localScale = new Vector3(10f, 10f, this.transform.localScale.z);
		explosion.transform.rotation = Rotation;
		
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
