/*
 * Plays the disintegrator explosion. On start it plays a sound, spawns the explosion prefab at
 * InitialPosition with z one less and x and y scale 15, and starts its sprite animation. After
 * ExplosionTime seconds a scheduled task removes the smoke trail of a disintegrator bullet if one
 * is found, destroys the explosion and calls onFinish.
 */
using System;
using UnityEngine;

public class ObstacleDisintegrationAnimation : ExplosionAnimation
{
	public GameObject ExplosionPrefab;

	public float ExplosionTime = 1f;

	public Vector3 InitialPosition = Vector3.zero;

	private GameObject explosion;

	public override void StartAnimation(bool hitObstacle, ActionDelegate onFinish)
	{
		SoundManager.Instance.PlaySound("DisintegratorBoom");
		explosion = UnityEngine.Object.Instantiate(ExplosionPrefab) as GameObject;
		explosion.transform.position = new Vector3(InitialPosition.x, InitialPosition.y, InitialPosition.z - 1f);
		float scale = 15f;
		// The z scale is copied from this component's own transform, so only x and y are enlarged.
		explosion.transform.localScale = new Vector3(scale, scale, base.transform.localScale.z);
		tk2dAnimatedSprite explosionSprite = explosion.GetComponent(typeof(tk2dAnimatedSprite)) as tk2dAnimatedSprite;
		explosionSprite.Play();
		Scheduler.Instance.AddTask(ExplosionTime, delegate
		{
			DisintegratorShotBullet disintegratorShotBullet = UnityEngine.Object.FindObjectOfType(typeof(DisintegratorShotBullet)) as DisintegratorShotBullet;
			if (disintegratorShotBullet != null)
			{
				GameObject smokeTrail = disintegratorShotBullet.transform.FindChild("Smoke Trail").gameObject;
				UnityEngine.Object.Destroy(smokeTrail);
			}
			UnityEngine.Object.Destroy(explosion);
			if (onFinish != null)
			{
				onFinish();
			}
		});
	}
}
