/*
 * Runs a bridge tile on the map. It picks its front, shadow and water sprites from two things:
 * whether the bridge can be destroyed and whether it has life left. It also reacts to bullet hits.
 * A hit on a destroyable bridge with no tank on it either drops life to zero at once or starts a
 * three-second dissolve, and the sprites, colliders and water splash then follow the new life
 * value. AfterCreate must run first, since it looks up the child sprites that the other methods
 * use.
 */
using UnityEngine;
using System;

public class Bridge : WorldObject
{
    #region Members
    private tk2dSprite sprite;        
    private tk2dSprite shadow;
    private tk2dSprite spriteHD;       
    private tk2dSprite shadowHD;
    private tk2dAnimatedSprite waterAnimation;
    private tk2dAnimatedSprite splashAnimation;
    #endregion

    #region Properties
    
    /// <summary>
    /// Read by almost every branch below. False keeps the bridge whole, shows the bridge1 sprite
    /// and skips all hit handling in RunExplosionAnimation.
    /// </summary>
    public bool CanBeDestroyed { get; set; }
    #endregion
    #region MonoBehaviourMethods
    public override void AfterCreate()
    {
        //pobierz komponenty
        sprite = transform.FindChild("BridgeSprite").GetComponent<tk2dSprite>();     
        shadow = transform.FindChild("BridgeShadow").GetComponent<tk2dSprite>();
        // The HD children are only fetched on High quality, and SetAppropriateSprite touches
        // spriteHD and shadowHD only under the same check.
        if (AssetQualityManager.Instance.Quality == AssetQuality.High)
        {
            spriteHD = transform.FindChild("BridgeSprite/BridgeSpriteHD").GetComponent<tk2dSprite>();
            shadowHD = transform.FindChild("BridgeShadow/BridgeShadowHD").GetComponent<tk2dSprite>();
        }
        waterAnimation = transform.FindChild("BridgeWaterAnimation").GetComponent<tk2dAnimatedSprite>();
        this.splashAnimation = transform.FindChild("WaterSplash").gameObject.GetComponent<tk2dAnimatedSprite>();
        // The splash stays hidden until PlayWaterSplashAnimation shows it.
        this.splashAnimation.renderer.enabled = false;
        SetAppropriateSprite();
        // Starts with the bridge collider off; for a bridge that is already destroyed,
        // ColliderEnabled still turns the bridge and water colliders on.
        ColliderEnabled(false, false);
    }   

    public override WorldObjectData ToData()
    {
        // Life is truncated to an int when saved.
        return new BridgeData() { CanBeDestroyed = CanBeDestroyed, Position = Position, Life = (int)Life };
    }
    #endregion
    #region Methods
    public override void RunExplosionAnimation(Bullet bullet)
    {
        // Indestructible bridges skip both the dissolve and OnBulletHitAndExplosion, so they get
        // no splash and no sun change here.
        if (!CanBeDestroyed)
            return;
        //animacja znikania mostu
        if (!Map.Instance.IsTankStandingOnBridge(Position) && Life > 0)
            StartDesintegrationAnimation(null);                   
        // Runs with the real bullet while Life is still above zero, since the dissolve only zeroes
        // life when it finishes.
        OnBulletHitAndExplosion(bullet);
    }

    public override void OnBulletHitAndExplosion(Bullet bullet)
    {
        // Disintegrator and nuke shots dissolve the bridge; every other bullet destroys it at
        // once.
        bool isDissolveNeeded = bullet is DisintegratorShotBullet || bullet is NukeShotBullet;
        // Read before any life change below, so only hits on an already destroyed bridge splash;
        // the hit that destroys it does not.
        if (CheckWaterSplash())
        {          
            PlayWaterSplashAnimation();
            // Only in this branch is the bullet's OnExplosionAnimationFinished called, one second
            // later through the scheduler.
            Scheduler.Instance.AddTask(1f, delegate() { bullet.OnExplosionAnimationFinished(); });
        }
        
        if (!Map.Instance.IsTankStandingOnBridge(Position) && CanBeDestroyed && Life > 0)
        {
            if (isDissolveNeeded)
            {
                // A nuke passes null, so only the sprite dissolve runs, without
                // ObstacleDisintegrationAnimation starting from the bullet's position.
                StartDesintegrationAnimation(bullet is NukeShotBullet ? null : bullet);
            }
            else
            {
                // Life must be zero before SetAppropriateSprite so it picks the broken bridge2_b
                // sprites and starts the water animation.
                SetLifeImmediately(0);
                SetAppropriateSprite();
            }           
        }
        // Runs for every hit that reaches this method, whether the bridge changed or not.
        Map.Instance.Environment.Sun.ChangeState(SunState.HitObstacle);
    }

    /// <summary>
    /// Uruchamia animację zniszczenia mostu.
    /// </summary>
    /// <param name="bullet">Pocisk, ktory trafił most.</param>
    private void StartDesintegrationAnimation(Bullet bullet)
    {        
        // The sprite and its HD child, and after them the two shadows, each get a Dissolve
        // component, the obstacle disintegration material and a three-second run.
        string[] SPRITES_NAME = { "BridgeSprite", "BridgeSprite/BridgeSpriteHD"};
        foreach (string nameToChange in SPRITES_NAME)
        {
            gameObject.transform.Find(nameToChange).gameObject.AddComponent("Dissolve");
            gameObject.transform.Find(nameToChange).gameObject.renderer.material = AssetQualityManager.Instance.Load<Material>("Materials/DisintegrationMaterialObstacle");
            gameObject.transform.Find(nameToChange).gameObject.GetComponent<Dissolve>().StartAnimation(3.0f, false);
            // Every dissolved object gets the same callback, whose Life check lets only the first
            // call zero the life.
            gameObject.transform.Find(nameToChange).gameObject.GetComponent<Dissolve>().OnAnimationFinished = OnDisintagrateAnimationFinished;
        }
        string[] SHADOW_NAMES = { "BridgeShadow", "BridgeShadow/BridgeShadowHD" };
        foreach (string name in SHADOW_NAMES)
        {
            gameObject.transform.Find(name).gameObject.AddComponent("Dissolve");
            gameObject.transform.Find(name).gameObject.renderer.material = AssetQualityManager.Instance.Load<Material>("Materials/DisintegrationMaterialObstacle");
            gameObject.transform.Find(name).gameObject.GetComponent<Dissolve>().StartAnimation(3.0f, false);
            gameObject.transform.Find(name).gameObject.GetComponent<Dissolve>().OnAnimationFinished = OnDisintagrateAnimationFinished;
        }
        if (bullet != null)
        {
            // The disintegration animation starts from where the bullet was at the hit.
            GetComponent<ObstacleDisintegrationAnimation>().InitialPosition = bullet.transform.position;
            GetComponent<ObstacleDisintegrationAnimation>().StartAnimation(false, null);
        }
    }

    /// <summary>
    /// Wywoływana po zakończeniu animacji zniszczenia.
    /// </summary>
    private void OnDisintagrateAnimationFinished()
    {
        // Life goes to zero without SetAppropriateSprite, so no sprites are swapped here.
        if (Life > 0)
        {
            SetLifeImmediately(0);
        }
    }

    /// <summary>
    /// state only sets the bridge sprite's collider, and a destroyed destroyable bridge then
    /// overrides it. With state false and forced false, both the bridge and water colliders end up
    /// on; with forced true, only the water collider stays on.
    /// </summary>
    public void ColliderEnabled(bool state, bool forced)
    {
        if (state)
        {            
            transform.FindChild("BridgeSprite").collider.enabled = true;
        }

        else
        {            
            transform.FindChild("BridgeSprite").collider.enabled = false;
        }
        if (CanBeDestroyed && Life == 0)
        {
            transform.FindChild("BridgeSprite").collider.enabled = true;
            transform.FindChild("WaterCollider").collider.enabled = true;
            if (forced)
                //po zniszczeniu most nie ma kolidera (żeby można było przez niego przejechać), 
                //ale posiada singleton collider ktory pozwala strzelac przez most,
                //ale nie mozna przez niego przejechac. (Dzieki temu mozna strzelac przez zniszczony most)
                transform.FindChild("BridgeSprite").collider.enabled = false;
        }
        else
        {            
            // An intact or indestructible bridge always has its water collider off.
            transform.FindChild("WaterCollider").collider.enabled = false;
        }
    }

    public bool CheckWaterSplash()
    {
        // True only for a destroyable bridge whose life is zero or less, which is also when the
        // broken sprites show.
        if (CanBeDestroyed && Life <= 0)
        {            
            return true;
        }
        return false;
    }  
    #endregion
    #region PrivateMethods
    /// <summary>
    /// Sprite names follow three states. Indestructible gives bridge1_afront with the shadow and
    /// water hidden, destroyable with life gives bridge2_a, and destroyed gives bridge2_b with the
    /// water animation playing.
    /// </summary>
    private void SetAppropriateSprite()
    {
        string spriteName = string.Empty;
        
        //sprite na podstawie canBeDestroyed i Life
        if (!CanBeDestroyed)
        {
            spriteName = "bridge1_afront";            
            shadow.renderer.enabled = false;
            waterAnimation.renderer.enabled = false;
        }
        else//CanBeDestroyed
        {
            string shadowSpriteName = string.Empty;
            if (Life > 0)
            {
                spriteName = "bridge2_afront";
                shadowSpriteName = "bridge2_aback";
                waterAnimation.renderer.enabled = false;               
            }
            else
            {
                spriteName = "bridge2_bfront";
                shadowSpriteName = "bridge2_bback";
                waterAnimation.renderer.enabled = true;
                waterAnimation.Play();
            }
            // The normal shadow is enabled here only on Low quality; on High, the HD shadow below
            // is the one enabled.
            if (AssetQualityManager.Instance.Quality == AssetQuality.Low)
            {
                shadow.renderer.enabled = true;
            }            
            shadow.spriteId = shadow.GetSpriteIdByName(shadowSpriteName);
        }

        sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
        // Rebuilds the mesh collider so it follows the newly chosen sprite.
        sprite.UpdateMeshCollider();

        // Repeats the same three-state choice with the _hd sprite names.
        if (AssetQualityManager.Instance.Quality == AssetQuality.High)
        {
            string spriteNameHD = string.Empty;
            if (!CanBeDestroyed)
            {
                spriteNameHD = "bridge1_afront_hd";
                shadowHD.renderer.enabled = false;
            }
            else//CanBeDestroyed
            {
                string shadowSpriteName = string.Empty;
                if (Life > 0)
                {
                    spriteNameHD = "bridge2_afront_hd";
                    shadowSpriteName = "bridge2_aback_hd";
                }
                else
                {
                    spriteNameHD = "bridge2_bfront_hd";
                    shadowSpriteName = "bridge2_bback_hd"; 
                }
                shadowHD.renderer.enabled = true;
                shadowHD.spriteId = shadowHD.GetSpriteIdByName(shadowSpriteName);
            }
            spriteHD.spriteId = spriteHD.GetSpriteIdByName(spriteNameHD);
        }
    }

    private void PlayWaterSplashAnimation()
    {        
        this.splashAnimation.renderer.enabled = true;
        // The completion handler hides the splash again once it has played.
        this.splashAnimation.animationCompleteDelegate += this.WaterSplashAnimationComplete;
        this.splashAnimation.Play();           
    }

    private void WaterSplashAnimationComplete(tk2dAnimatedSprite sprite, int id)
    {
        this.splashAnimation.renderer.enabled = false;
    }
    #endregion
}
