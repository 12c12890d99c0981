/*
 * Represents a tree obstacle whose sprite and colliders follow its life value, with a fire effect,
 * a dissolve path and a grow animation. AfterCreate caches the sprite, the fire prefab and, at
 * High quality, the HD sprite before SetAppropriateSprite reads them. RunGrowAnimation turns two
 * positions into an offset for TreeGrowAnimation. When that transform list ends, it calls
 * OnGrowAnimationFinished.
 */
using System;
using System.Linq;
using UnityEngine;

public class Tree : Obstacle
{
	public delegate void TreeGrowAnimationDelegate();

	public TreeGrowAnimationDelegate OnGrowAnimationFinished;

	private tk2dSprite sprite;

	private tk2dSprite spriteHD;

	private int currentAnimationId;

	private float lifeDecrease;

	private GameObject fireParticleSystemPrefab;

	private GameObject fireParticleSystem;

	public override WorldObjectData ToData()
	{
		return new TreeData
		{
			Life = (int)base.Life,
			Position = base.Position
		};
	}

	public override void AfterCreate()
	{
		sprite = transform.FindChild("Sprite").GetComponent<tk2dSprite>();
		// The fire prefab always comes from the Low resource path, whatever the AssetQuality
		// setting.
		fireParticleSystemPrefab = Resources.Load("Low/Prefabs/Effects/Fire") as GameObject;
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
		// Only trees above 2 life react with fire, and only to bullets that do not disintegrate. A
		// second such hit stops the existing fire's emission instead of spawning another, so
		// fireParticleSystem holds at most one instance.
		if (base.Life > 2f && !isDisintegration)
		{
			if (fireParticleSystem == null)
			{
				// The fire spawns 2 units along the tree's up direction, at a fixed z of -0.3.
				Vector3 position = new Vector3(transform.position.x + transform.up.x * 2f, transform.position.y + transform.up.y * 2f, -0.3f);
				fireParticleSystem = UnityEngine.Object.Instantiate(fireParticleSystemPrefab, position, transform.rotation) as GameObject;
			}
			else
			{
				fireParticleSystem.GetComponent<FireParticleBehaviour>().StopEmitting();
			}
		}
		RunHitAnimation(hitPosition, isDisintegration);
	}

	public override void OnBulletExplosion(Bullet bullet, float power, float height)
	{
		// An explosion counts as a hit only when its height is below TankHeight.
		if (height < Balance.CurrentBalance.TankHeight)
		{
			OnBulletHitAndExplosion(bullet);
		}
	}

	public override void StartDesintegrationAnimation(Bullet bullet)
	{
		// Each sprite child gets a Dissolve component and the obstacle material, and its 3-second
		// dissolve reports to OnDisintagrateAnimationFinished.
		string[] childPaths = new string[2] { "Sprite", "Sprite/SpriteHD" };
		foreach (string name in childPaths)
		{
			base.gameObject.transform.Find(name).gameObject.AddComponent("Dissolve");
			base.gameObject.transform.Find(name).gameObject.renderer.material = AssetQualityManager.Instance.Load<Material>("Materials/DisintegrationMaterialObstacle");
			base.gameObject.transform.Find(name).gameObject.GetComponent<Dissolve>().StartAnimation(3f, false);
			base.gameObject.transform.Find(name).gameObject.GetComponent<Dissolve>().OnAnimationFinished = OnDisintagrateAnimationFinished;
		}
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

	public override void MoveToPositionImmediately(float position, float height)
	{
		base.MoveToPositionImmediately(position, height);
		Vector3 position2 = transform.position;
		transform.position = position2;
	}

	public void RunGrowAnimation(Vector3 defaultPosition, Vector3 modifiedPosition)
	{
		// The offset is the default position minus the modified one. For example, default (5, 3)
		// and modified (5, 1) give (0, 2).
		Vector2 growOffset = new Vector2(defaultPosition.x - modifiedPosition.x, defaultPosition.y - modifiedPosition.y);
		// The delegate's current value is passed here, so a handler assigned after this call is
		// not used for this run.
		RunGrowAnimation(growOffset, OnGrowAnimationFinished);
	}

	private void RunGrowAnimation(Vector2 growOffset, TreeGrowAnimationDelegate onFinish)
	{
		TreeGrowAnimation growAnimation = new TreeGrowAnimation(growOffset);
		// currentAnimationId keeps the id of the most recent grow transform.
		currentAnimationId = TransformManager.Instance.AddTransform(base.gameObject, delegate(int animationId, GameObject obj, ITransform tran, TransformEventType eventType)
		{
			if (eventType == TransformEventType.OnListFinished && onFinish != null)
			{
				onFinish();
				// The tutorial notice goes out after onFinish runs, and only when onFinish is
				// non-null and the tutorial is in the SHOT_SEED state.
				if (TutorialMode.IsTutorial && TutorialMode.State == TutorialState.SHOT_SEED)
				{
					(MainMenuManager.Instance.Menus["TutorialMenu"].EventCallback as TutorialMenu).NotifySeedExplosion();
				}
			}
		}, growAnimation);
	}

	protected override void SetAppropriateSprite()
	{
		// Life is capped at 3, and the sprite number is 4 minus that value. So life 3 or more
		// gives tree1_1, 1 gives tree1_3, and 0 gives tree1_4.
		int cappedLife = Math.Min(3, (int)base.Life);
		string spriteName = "tree1_" + Convert.ToString(4 - cappedLife);
		sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
		sprite.UpdateMeshCollider();
		if (AssetQualityManager.Instance.Quality == AssetQuality.High)
		{
			string hdSpriteName = "tree1_hd_" + Convert.ToString(4 - cappedLife);
			spriteHD.spriteId = spriteHD.GetSpriteIdByName(hdSpriteName);
			sprite.renderer.enabled = false;
		}
		transform.FindChild("Collider").collider.enabled = base.Life > 0f;
		// Below 3 life the Collider child shrinks to 0.6. This method never sets its scale back
		// for higher life.
		if (base.Life < 3f)
		{
			transform.FindChild("Collider").transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		}
		transform.FindChild("Sprite").collider.enabled = base.Life > 0f;
		// Each call made with life at 0 or below pushes the tree another 0.01 along z.
		if (base.Life <= 0f)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.01f);
		}
	}

	private void OnDestroy()
	{
		// Also destroys the fire instance spawned by a hit, so it does not outlive the tree.
		base.OnDestroy();
		UnityEngine.Object.Destroy(fireParticleSystem);
	}
}
