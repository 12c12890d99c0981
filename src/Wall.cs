/*
 * Wall obstacle whose look follows its life: SetAppropriateSprite picks one of three damage
 * sprites, plus the HD copy at high asset quality, and turns the colliders off once life reaches
 * zero. AfterCreate has to run first because it caches the sprite references that method uses.
 * Direct hits, and explosions below tank height, run a hit animation, and disintegration dissolves
 * the sprite children before the wall is removed from the map.
 */
using System;
using UnityEngine;

public class Wall : Obstacle
{
    private tk2dSprite sprite;
    private tk2dSprite spriteHD;

    public override WorldObjectData ToData()
    {
        // Life is truncated to a whole number for the saved data.
        return new WallData
        {
            Life = (int) Life,
            Position = Position,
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
        var bulletPosition = bullet.transform.position;
        var isDisintegratorShotBullet = bullet is DisintegratorShotBullet;

        RunHitAnimation(bulletPosition, isDisintegratorShotBullet);
    }

    public override void OnBulletExplosion(Bullet bullet, float power, float height)
    {
        // Explosions at or above tank height leave the wall untouched.
        if (height < Balance.CurrentBalance.TankHeight)
            OnBulletHitAndExplosion(bullet);
    }

    public override void StartDesintegrationAnimation(Bullet bullet)
    {
        var objectsToDestroy = new[]
                                   {
                                       "Sprite",
                                       "Sprite/SpriteHD"
                                   };

        foreach (var objectToDestroy in objectsToDestroy)
        {
            // Each of the two children gets its own Dissolve, the disintegration material and the
            // finish callback.
            gameObject.transform.Find(objectToDestroy).gameObject.AddComponent<Dissolve>();
            gameObject.transform.Find(objectToDestroy).gameObject.renderer.material =
                AssetQualityManager.Instance.Load<Material>("Materials/DisintegrationMaterialObstacle");
            gameObject.transform.Find(objectToDestroy).gameObject.GetComponent<Dissolve>().StartAnimation(3f, false);
            gameObject.transform.Find(objectToDestroy).gameObject.GetComponent<Dissolve>().OnAnimationFinished =
                OnDisintagrateAnimationFinished;
        }

        // Without a bullet there is no impact point, so the obstacle disintegration animation is
        // skipped and only the dissolve runs.
        if (bullet != null)
        {
            GetComponent<ObstacleDisintegrationAnimation>().InitialPosition = bullet.transform.position;
            GetComponent<ObstacleDisintegrationAnimation>().StartAnimation(false, null);
        }
    }

    private void OnDisintagrateAnimationFinished()
    {
        Map.Instance.RemoveWorldObject(this);
        // Destroy takes effect at the end of the frame, so the life and collider changes below
        // still run on the live object.
        Destroy(gameObject);

        if (Life > 0)
        {
            SetLifeImmediately(0);
            collider.enabled = false;
            SetAppropriateSprite();
        }
    }

    protected override void SetAppropriateSprite()
    {
        // Life of 2 or more gives segment 2 and sprite wall1_1, life 1 gives wall1_2 and life 0
        // gives wall1_3; the fraction is dropped first, so 1.9 counts as 1.
        var segment = Math.Min(2, (int) Life);
        var spriteName = "wall1_" + Convert.ToString(3 - segment);
        sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
        sprite.UpdateMeshCollider();

        if (AssetQualityManager.Instance.Quality == AssetQuality.High)
        {
            var spriteHDName = "wall1_hd_" + Convert.ToString(3 - segment);
            spriteHD.spriteId = spriteHD.GetSpriteIdByName(spriteHDName);
            // At high quality the HD child carries the visuals and the base sprite is hidden,
            // though its mesh collider was still updated above.
            sprite.renderer.enabled = false;
        }

        transform.FindChild("Collider").collider.enabled = Life > 0;
        transform.FindChild("Sprite").collider.enabled = Life > 0;

        // Each call made with no life pushes the wall another 0.01 along z, so repeated calls add
        // up.
        if (Life <= 0)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y,
                transform.position.z + 0.01f);
        }
    }
}
