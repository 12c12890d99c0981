/*
 * A sniper bullet that keeps its right axis pointed along its flight path on each physics step
 * while the game is not paused. Tutorial steps before RENEGADE_APPEAR use a fixed mass and
 * explosion radius.
 */
using UnityEngine;


public class SniperShotBullet : Bullet
{
	Vector3 previousPosition;
	
	public static SniperShotBullet Create(Vector3 position, Vector3 initialForce, float angle)
	{
		SniperShotBullet bullet = Bullet.Create("SniperShotBullet", position, initialForce) as SniperShotBullet;
		
		bullet.transform.localRotation = Quaternion.Euler(0, 0, angle);
		
		return bullet;
	}
	
	protected override void LoadBalance()
	{
		if (TutorialMode.IsTutorial && TutorialMode.State < TutorialState.RENEGADE_APPEAR)
		{
			rigidbody.mass = 0.6f;
			ExplosionDistance = 0.15f;
		}
		else
		{		
			rigidbody.mass = Balance.CurrentBalance.SniperShotMass;
			ExplosionDistance = Balance.CurrentBalance.SniperShotExplosionDistance;
		}
		PowerMax = Balance.CurrentBalance.SniperShotPowerMax;
		PowerMin = Balance.CurrentBalance.SniperShotPowerMin;
	}
	
	public void FixedUpdate()
	{
		if (GameManager.IsGamePaused)
		{
			return;
		}
		
		base.FixedUpdate();
		
		RotateBullet();
	}
	
	protected void RotateBullet()
	{
		// The direction comes from the movement since the last physics step, so the sprite faces
		// the way it is heading.
		transform.right = (transform.position - previousPosition).normalized;
		
		previousPosition = transform.position;
	}		
}
