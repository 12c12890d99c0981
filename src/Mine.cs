/*
 * Mine obstacle that arms when a tank's collider enters its trigger. It then plays a fuse
 * animation, and after MineShotExplosionDelayTime it plays a sound and its explosion animation,
 * removes and destroys itself and checks which world objects lie within the explosion distance.
 * All mines share the static counters, which record for the player's turn how many mines armed and
 * exploded and whether the player's tank was in range. ResetCounters clears them. FinishShotMove
 * lets the shot sequence wait for a mine that is still counting down.
 */
using System.Collections.Generic;

using UnityEngine;

public class Mine : Obstacle
{
    protected List<Collider> inCollision = new List<Collider>();

    private tk2dAnimatedSprite sprite;

    /// <summary>
    /// Callback deferred by FinishShotMove; only the explosion animation's completion calls it.
    /// </summary>
    private ActionDelegate _onFinish;

    private bool isCounting = false;

    public static int activatedMines = 0;

    public static int explodedMines = 0;

    public static bool isTankHittedAfterShot = false;

    public static void ResetCounters()
    {
        activatedMines = 0;
        explodedMines = 0;
        isTankHittedAfterShot = false;
    }

    public override WorldObjectData ToData()
    {
        return new MineData() { Life = (int)Life, Position = this.Position };
    }

    /// <summary>
    /// The tank is looked for among the other collider's ancestors, so touching any child collider
    /// of a tank arms the mine; other objects are ignored.
    /// </summary>
    public override void OnTriggerStart(Collider trigger, Collider otherCollider, bool isSelfCollision)
    {
        Tank tank = GameObjectHelper.GetComponentInAncestor<Tank>(otherCollider.gameObject);

        if (tank != null)
        {
            StartDetonationCounting();
        }
    }
    
    /// <summary>
    /// Left empty: a mine's sprite does not change with its life.
    /// </summary>
    protected override void SetAppropriateSprite()
    {
    }
    
    /// <summary>
    /// If the mine is counting down when the task runs, the callback is kept in _onFinish and
    /// called only when the explosion animation completes; otherwise it runs at once. A null
    /// callback does nothing.
    /// </summary>
    public void FinishShotMove(ActionDelegate onFinish)
    {
        //For 2 frame fps BulletFixedUpdate can set disabled bullet.
        //so I schedul the task in two frames
        Scheduler.Instance.AddTaskAtFrame(2, () => 
        {
            if (onFinish != null)
            {
                if (isCounting == true)
                {
                    _onFinish = onFinish;
                }
                else
                {
                    onFinish();
                }
            }
        });
    }

    /// <summary>
    /// isCounting makes this run at most once per mine. Arming is counted only on the player's
    /// turn, and the exploded count checks the turn again when the delay ends.
    /// </summary>
    private void StartDetonationCounting()
    {
        if (isCounting == true)
        {
            return;
        }

        if (Map.Instance.CurrentTank == Map.Instance.PlayerTank)
        {
            GameManager.InsertDriveModeIfNeeded();
            activatedMines++;
        }

        isCounting = true;

        sprite = transform.FindChild("MineAnimation").gameObject.GetComponent<tk2dAnimatedSprite>();
        sprite.Play();
        
        Scheduler.Instance.AddTask(Balance.CurrentBalance.MineShotExplosionDelayTime, () =>
        {
            SoundManager.Instance.PlaySound("Boom");

            ExplosionAnimation anim = GetComponent<ExplosionAnimation>();
            if (anim != null)
            {
                anim.StartAnimation(true, () =>
                {
                    if (_onFinish != null)
                    {
                        _onFinish();
                    }
                });
            }
            
            Map.Instance.RemoveWorldObject(this);
            if (gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }

            if (Map.Instance.CurrentTank == Map.Instance.PlayerTank)
            {
                explodedMines++;
            }

            HitNearWorldObjects();
        });
    }

    protected float GetDistanceToWorldObject(WorldObject wObject)
    {
        // Compares the object's Position with the mine's angle around the planet centre, taken as
        // the argument of their x-y offset.
        float alpha1 = wObject.Position;
        float alpha2 = (Complex.FromCartesian(transform.position) -
             Complex.FromCartesian(Map.Instance.Planet.transform.position)).Argument;
        return CircleHelper.GetDistance(alpha1, alpha2);
    }

    protected virtual float GetExplosionPower(float distance)
    {
        float powerMax = Balance.CurrentBalance.MineShotPowerMax;
        float powerMin = Balance.CurrentBalance.MineShotPowerMin;
        float distMax = Balance.CurrentBalance.MineShotExplosionDistance;

        // Linear falloff with a floor of MineShotPowerMin. With a maximum of 10, a minimum of 2
        // and a range of 4, distance 1 gives 7.5, and distance 3.5 gives 1.25, which is raised to
        // 2.
        float power = (distMax - distance) / distMax * powerMax;
        
        if (power < powerMin)
        {
            power = powerMin;
        }
        
        return power;
    }

    protected float GetExplosionHeight()
    {
        // Height above the planet surface: distance from the planet centre minus its radius.
        return Vector3.Distance(Map.Instance.Planet.transform.position, this.transform.position) - Map.Instance.Planet.Radius;
    }
    
    private void HitNearWorldObjects()
    {
        float expDist = Balance.CurrentBalance.MineShotExplosionDistance;

        foreach (var obj in Map.Instance.GetAllWorldObjects())
        {
            float dist = GetDistanceToWorldObject(obj);
            
            // The range check is inclusive; of the listed types, only the player's tank changes
            // anything, by setting the static flag.
            if (dist <= expDist)
            {
                if (obj is Stone || 
                    obj is Wall || 
                    obj is Tree || 
                    obj is Tower || 
                    obj is Tank)
                {
                    if (obj is Tank && ((obj as Tank) == Map.Instance.PlayerTank))
                    {
                        isTankHittedAfterShot = true;
                    }
                }
            }
        }
    }
}
