/*
 * Represents a tower obstacle whose sprite, colliders and depth follow its life value. AfterCreate
 * must cache the sprite, and the HD sprite at High quality, before SetAppropriateSprite reads
 * them. Bullet hits, and explosions below tank height, run the hit animation, flagged as
 * disintegration for a DisintegratorShotBullet. StartDesintegrationAnimation dissolves the sprite
 * children over 3 s and removes the tower from the map when they finish.
 */
using System;
using System.Linq;
using UnityEngine;

public class Tower : Obstacle
{
	private tk2dSprite sprite;

	private tk2dSprite spriteHD;

	private float lifeDecrease;

	public override WorldObjectData ToData()
	{
		// Life is truncated to an int for the saved data.
		return new TowerData
		{
			Life = (int)base.Life,
			Position = base.Position
		};
	}

	public override void AfterCreate()
	{
		sprite = transform.FindChild("Sprite").GetComponent<tk2dSprite>();
		if (AssetQualityManager.Instance.Quality == AssetQuality.High)
		{
			spriteHD = transform.FindChild("Sprite/SpriteHD").GetComponent<tk2dSprite>();
		}
		SetAppropriateSprite();
	}

	public override void OnBulletHitAndExplosion(Bullet bullet)
	{
		Vector3 hitPosition = bullet.transform.position;
		bool isDisintegration = (bullet is DisintegratorShotBullet) ? true : false;
		RunHitAnimation(hitPosition, isDisintegration);
	}

	public override void OnBulletExplosion(Bullet bullet, float power, float height)
	{
		if (height < Balance.CurrentBalance.TankHeight)
		{
			OnBulletHitAndExplosion(bullet);
		}
	}

	public override void StartDesintegrationAnimation(Bullet bullet)
	{
		// Each child gets a Dissolve component and the obstacle disintegration material. Its
		// 3-second dissolve then calls OnDisintagrateAnimationFinished when done.
		string[] childPaths = new string[2] { "Sprite", "Sprite/SpriteHD" };
		foreach (string name in childPaths)
		{
			base.gameObject.transform.Find(name).gameObject.AddComponent("Dissolve");
			base.gameObject.transform.Find(name).gameObject.renderer.material = AssetQualityManager.Instance.Load<Material>("Materials/DisintegrationMaterialObstacle");
			base.gameObject.transform.Find(name).gameObject.GetComponent<Dissolve>().StartAnimation(3f, false);
			base.gameObject.transform.Find(name).gameObject.GetComponent<Dissolve>().OnAnimationFinished = OnDisintagrateAnimationFinished;
		}
		// The obstacle disintegration animation runs, starting from the bullet's position, only
		// when a bullet is given.
		if (bullet != null)
		{
			GetComponent<ObstacleDisintegrationAnimation>().InitialPosition = bullet.transform.position;
			GetComponent<ObstacleDisintegrationAnimation>().StartAnimation(false, null);
		}
	}

	private void OnDisintagrateAnimationFinished()
	{
		Map.Instance.RemoveWorldObject(this);
		UnityEngine.Object.Destroy(base.gameObject);
		if (base.Life > 0f)
		{
			SetLifeImmediately(0f);
			base.collider.enabled = false;
			SetAppropriateSprite();
		}
	}

	protected override void SetAppropriateSprite()
	{
		// Life is truncated and clamped to 0..4, and the sprite number is 5 minus that value. So
		// life 4 gives tower1_1, 2.7 gives tower1_3, and 0 or less gives tower1_5.
		int clampedLife = Math.Max(0, Math.Min(4, (int)base.Life));
		string spriteName = "tower1_" + Convert.ToString(5 - clampedLife);
		sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
		sprite.UpdateMeshCollider();
		if (AssetQualityManager.Instance.Quality == AssetQuality.High)
		{
			string hdSpriteName = "tower1_hd_" + Convert.ToString(5 - clampedLife);
			spriteHD.spriteId = spriteHD.GetSpriteIdByName(hdSpriteName);
			// At High quality the base sprite still gets its id and mesh collider updated but
			// stops rendering, leaving the HD sprite visible.
			sprite.renderer.enabled = false;
		}
		// Any life other than exactly 4 cancels the electricity animation.
		if (base.Life != 4f)
		{
			RandomAnimationPlay electricityAnimation = transform.FindChild("ElectricityAnimation").GetComponent<RandomAnimationPlay>();
			electricityAnimation.CancelAnimation();
		}
		// The Collider child, every child collider and the tower's own collider are enabled only
		// while life is above 0.
		transform.FindChild("Collider").collider.enabled = base.Life > 0f;
		bool enabled = base.Life > 0f;
		foreach (Collider collider in GameObjectHelper.GetAllComponentsInChildren<Collider>(base.gameObject, true))
		{
			collider.enabled = enabled;
		}
		base.collider.enabled = enabled;
		// Each call made with life at 0 or below adds another 0.01 to z.
		if (base.Life <= 0f)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.01f);
		}
	}
}
