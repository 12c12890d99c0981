/*
 * Plays a fire animation and hurts tanks that touch it. Entering the trigger damages the tank and
 * tells it that it stands on fire, each still-inside callback damages it again, and leaving tells
 * it to stop. Collisions of the fire with itself are ignored. DecreaseFireLife removes one life
 * and destroys the fire once life reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ogień 
/// </summary>
public class Fire : Obstacle
{
    private tk2dAnimatedSprite sprite;
    protected List<Collider> inCollision = new List<Collider>();
    public override WorldObjectData ToData()
    {
        return new FireData() { Life = (int)Life, Position = Position };
    }

    public override void AfterCreate()
    {
        //pobierz komponenty
        this.sprite = this.transform.FindChild("Fire").gameObject.GetComponent<tk2dAnimatedSprite>();
        this.sprite.Play();
    }

    public override void OnTriggerStart(Collider trigger, Collider otherCollider, bool isSelfCollision)
    {
        if (isSelfCollision)
            return;
        CheckTankHit(otherCollider);
        // Damage looks for the Tank on the collider and up to two parents above it, while the
        // notices use GetComponentInAncestor.
        Tank tank = GameObjectHelper.GetComponentInAncestor<Tank>(otherCollider.gameObject);
        if (tank != null)
        {
            tank.NotifyStartStandOnFire(this);
        }
    }

    public override void OnTriggerStill(Collider trigger, Collider otherCollider, bool isSelfCollision)
    {
        if (isSelfCollision)
            return;
        CheckTankHit(otherCollider);
    }

    public override void OnTriggerStop(Collider trigger, Collider otherCollider, bool isSelfCollision)
    {
        if (isSelfCollision)
            return;
        Tank tank = GameObjectHelper.GetComponentInAncestor<Tank>(otherCollider.gameObject);
        if (tank != null)
        {
            tank.NotifyFinishStandOnFire(this);
        }
    }

    public bool DecreaseFireLife()
    {
        SetLifeImmediately(Life - 1);
        if (Life <= 0)
        {
            // DestroyImmediate removes the object at once, so a true result means this fire is
            // gone; for example, life 1 becomes 0 and returns true.
            DestroyImmediate(gameObject);
            return true;
        }
        return false;
    }

    private void CheckTankHit(Collider collider)
    {
        Tank tank = collider.GetComponent<Tank>();
        if (tank == null && collider.transform.parent != null)
        {
            tank = collider.transform.parent.GetComponent<Tank>();
        }
        if (tank == null && collider.transform.parent != null && collider.transform.parent.transform.parent != null)
        {
            tank = collider.transform.parent.transform.parent.GetComponent<Tank>();
        }

        if (tank != null)
        {
            tank.OnFireDamage();
        }
    }

    protected override void SetAppropriateSprite()
    { }
}
