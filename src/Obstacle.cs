/*
 * Base for obstacles that shake and emit particles when hit and lose life afterwards.
 * RunExplosionAnimation calls the subclass disintegration hook and then RunHitAnimation. That
 * method counts the hit and runs a shake with particles. When the shake ends, it lowers life by
 * the counted hits, refreshes the sprite through the abstract SetAppropriateSprite and changes the
 * sun state.
 */
using System;

using UnityEngine;

public abstract class Obstacle : WorldObject
{
    private ActionDelegate onFinish;

    /// <summary>
    /// Number of shakes still running; the stored onFinish fires only when the last of them ends.
    /// </summary>
    private int animationCount = 0;
    
    private float lifeDecrease = 0;
    
    public ParticleEmitter Emitter;

    protected abstract void SetAppropriateSprite();
    
    public new void Awake()
    {
        base.Awake();
    }

    public virtual void StartDesintegrationAnimation(Bullet bullet) {}

    /// <summary>
    /// Only a true shakeToMax starts a shake and particles; false calls onFinish at once. Either
    /// way the new callback replaces the one stored for running shakes.
    /// </summary>
    public void RunObstacleHitAnimation(Vector3 position, bool shakeToMax, ActionDelegate onFinish)
    {
        this.onFinish = onFinish;

        if (shakeToMax)
        {
            runShakeAnimation(shakeToMax);
            runParticleAnimation(position);
        }
        else
        {
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }
    
    protected void RunHitAnimation(Vector3 bulletPosition, bool isDisintegratorShotBullet)
    {
        lifeDecrease += 1;
        
        RunObstacleHitAnimation(bulletPosition, true, () =>
        {
            // With the flag set, no life is removed here. Otherwise life drops by the counted
            // hits: two hits before the shake ended take 2.
            float decrease = isDisintegratorShotBullet ? this.Life : lifeDecrease;

            if (this.Life > 0 && isDisintegratorShotBullet == false)
            {
                SetLifeImmediately(Life - decrease);
                SetAppropriateSprite();
            }

            Map.Instance.Environment.Sun.ChangeState(SunState.HitObstacle);
            
            lifeDecrease = 0;
            
            RunObstacleHitAnimation(bulletPosition, false, () => {
                if (lifeDecrease > 0)
                {
                    RunHitAnimation(bulletPosition, isDisintegratorShotBullet);
                }
            });
        });
    }
    
    public override void RunExplosionAnimation(Bullet bullet)
    {
        StartDesintegrationAnimation(null);
        // A NukeShotBullet is passed as the disintegrator flag, so such hits skip the life
        // reduction.
        RunHitAnimation(bullet.transform.position, bullet is NukeShotBullet);
    }
	
    private void runShakeAnimation(bool shakeToMax)
    {
        animationCount++;

        ObstacleShakeAnimation shakeAnimation = new ObstacleShakeAnimation(shakeToMax);

        TransformManager.Instance.AddTransform(this.gameObject, (id, obj, transform, t) =>
                {
            if (t == TransformEventType.OnListFinished)
            {
                if (this.onFinish != null)
                {
                    notifyAnimationFinished();
                }
            }
        }, shakeAnimation);
    }

    private void runParticleAnimation(Vector3 position)
    {
        // Particles are skipped for a tree at life 1 or less and for any obstacle at life 0 or
        // less. The life checked here is still the value before this hit is applied.
        if (this is Tree && this.Life <= 1)
        {
            return;
        }

        if (this.Life <= 0)
        {
            return;
        }

        if (Emitter != null)
        {
            if (!((this) is Tree))
            {
                Emitter.transform.position = new Vector3(position.x, position.y, 0.35f);
            }
            else
            {
                Emitter.transform.localPosition = new Vector3(0, 0.6f, 0.35f);
            } 
            
            // Both energies set to 2 give every particle the same lifetime, and zeroing the random
            // z velocity keeps particles from spreading in depth.
            Emitter.minEnergy = 2;
            Emitter.maxEnergy = 2;
            Emitter.rndRotation = false;
            Vector3 randomVelocity = Emitter.rndVelocity;
            randomVelocity.z = 0;
            Emitter.rndVelocity = randomVelocity;
            Emitter.Emit();
        }
    }

    private void notifyAnimationFinished()
    {
        animationCount--;

        if (animationCount <= 0)
        {
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }
}
