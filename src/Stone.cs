/*
 * Models a destructible stone obstacle whose look and collision follow its Life. AfterCreate
 * caches the base sprite, plus an HD child at high asset quality, then calls SetAppropriateSprite
 * to pick the intact or broken frame. Direct hits, and explosions below tank height, run the hit
 * animation and flag disintegrator shots. Disintegration moves both sprite children onto a
 * dissolve material, and when the dissolve finishes the stone is removed from the map and
 * destroyed.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;


public class Stone : Obstacle
{
    private tk2dSprite sprite;

    private tk2dSprite spriteHD;

    public override WorldObjectData ToData()
    {
        // The cast truncates Life, so 1.7 is saved as 1.
        return new StoneData() { Life = (int)Life, Position = Position };
    }

    public override void AfterCreate()
    {
        sprite = transform.FindChild("Sprite").GetComponent<tk2dSprite>();

        if (AssetQualityManager.Instance.Quality == AssetQuality.High)
        {
            // spriteHD is assigned only under this quality check, and SetAppropriateSprite reads
            // it only under the same check, so the two checks must stay in step.
            spriteHD = transform.FindChild("Sprite/SpriteHD").GetComponent<tk2dSprite>();
        }

        SetAppropriateSprite();
    }

    public override void OnBulletHitAndExplosion(Bullet bullet)
    {
        var position = bullet.transform.position;
        var isDisintegratorBullet = bullet is DisintegratorShotBullet;

        RunHitAnimation(position, isDisintegratorBullet);
    }

    public override void OnBulletExplosion(Bullet bullet, float power, float height)
    {
        // An explosion at or above tank height leaves the stone untouched.
        if (height < Balance.CurrentBalance.TankHeight)
        {
            OnBulletHitAndExplosion(bullet);
        }
    }

    public override void StartDesintegrationAnimation(Bullet bullet)
    {
        string[] childs = { "Sprite", "Sprite/SpriteHD" };

        foreach (string childName in childs)
        {
            base.gameObject.transform.Find(childName).gameObject.AddComponent("Dissolve");
            base.gameObject.transform.Find(childName).gameObject.renderer.material = AssetQualityManager.Instance.Load<Material>("Materials/DisintegrationMaterialObstacle");
            base.gameObject.transform.Find(childName).gameObject.GetComponent<Dissolve>().StartAnimation(3f, false);
            // Each child's Dissolve calls the same finish handler.
            base.gameObject.transform.Find(childName).gameObject.GetComponent<Dissolve>().OnAnimationFinished = OnDisintagrateAnimationFinished;
        }
        // With a null bullet, the sprites still dissolve, but the obstacle disintegration
        // animation gets no start position and does not run.
        if (bullet != null)
        {
            GetComponent<ObstacleDisintegrationAnimation>().InitialPosition = bullet.transform.position;
            GetComponent<ObstacleDisintegrationAnimation>().StartAnimation(false, null);
        }
    }

    private void OnDisintagrateAnimationFinished()
    {
        Map.Instance.RemoveWorldObject(this);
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
        // Life is clamped to at most 1. Life 3 gives index 1, which selects "stone1_1", the intact
        // frame; Life 0 gives "stone1_2", the broken frame.
        int lifeIndex = Math.Min(1, (int)Life);
        string spriteId = "stone1_" + Convert.ToString(2 - lifeIndex);
        sprite.spriteId = sprite.GetSpriteIdByName(spriteId);
        sprite.UpdateMeshCollider();
        if (AssetQualityManager.Instance.Quality == AssetQuality.High)
        {
            string spriteIdHD = "stone1_hd_" + Convert.ToString(2 - lifeIndex);
            spriteHD.spriteId = spriteHD.GetSpriteIdByName(spriteIdHD);

            // At high quality the base sprite is hidden and the HD child is what shows.
            sprite.renderer.enabled = false;
        }
        collider.enabled = Life > 0;
        if (Life <= 0)
        {
            // Every call made while Life is 0 or less adds another 0.01 to z.
            transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.01f);
        }
    }
}
