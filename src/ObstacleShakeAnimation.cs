/*
 * Shakes the object's child "Sprite" sideways around its resting local position. Each step
 * evaluates ten AnimatePosition calls, each with an x-only offset and its own timing arguments
 * scaled by timeScale. With shakeToMax false, the offsets run from the largest, 0.11, down to
 * 0.02. With true, the same timing slots get the offsets in reverse order, so the shake grows
 * instead of fading. DoTransform reports completion once elapsed time passes 0.55.
 */
using UnityEngine;


public class ObstacleShakeAnimation : ST.ITransform
{
    /// <summary>
    /// Static, so every instance shares it; animationLength reads it when an instance is built: 1.1
    /// × 0.5 = 0.55.
    /// </summary>
    private static float timeScale = 0.5f;

    private GameObject sprite;

    private float time = 0;

    private float animationLength = 1.1f * timeScale;

    private AnimationHelper animationHelper;

    private Vector2 defaultPosition;

    /// <summary>
    /// Offsets shrink from 0.11 to 0.02 and all lie on x, so the shake is horizontal only.
    /// </summary>
    private Vector2 move1 = new Vector2(0.11f, 0);
    private Vector2 move2 = new Vector2(0.10f, 0);
    private Vector2 move3 = new Vector2(0.085f, 0);
    private Vector2 move4 = new Vector2(0.075f, 0);
    private Vector2 move5 = new Vector2(0.06f, 0);
    private Vector2 move6 = new Vector2(0.055f, 0);
    private Vector2 move7 = new Vector2(0.045f, 0);
    private Vector2 move8 = new Vector2(0.03f, 0);
    private Vector2 move9 = new Vector2(0.025f, 0);
    private Vector2 move10 = new Vector2(0.02f, 0);

    private bool shakeToMax = true; 

    public ObstacleShakeAnimation(bool shakeToMax)
    {
        this.shakeToMax = shakeToMax;
    }

    /// <summary>
    /// The rest position is taken in local space at activation and time restarts, so each
    /// activation shakes around the sprite's current position.
    /// </summary>
    protected override void DoActivate(GameObject obj)
    {
        animationHelper = new AnimationHelper();
        time = 0;

        sprite = obj.transform.FindChild("Sprite").gameObject;
        defaultPosition = new Vector2(sprite.transform.localPosition.x, sprite.transform.localPosition.y);
    }
    
    protected override bool DoTransform(GameObject obj, float dt)
    {
        time += dt;
        
        if (!shakeToMax)
        {
            // The first timing argument steps through 0, 0.1, 0.2, 0.3, 0.4, 0.45, 0.55, 0.65, 0.8
            // and 0.9 (times timeScale), so the slots follow one another. Every call uses
            // defaultPosition, so each offset is measured from rest rather than added to the
            // previous one.
            animationHelper.AnimatePosition(sprite, defaultPosition, move1, 0 * timeScale, 0.1f * timeScale, 0.05f * timeScale, 0.05f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move2, 0.1f * timeScale, 0.1f * timeScale, 0.07f * timeScale, 0.03f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move3, 0.2f * timeScale, 0.05f * timeScale, 0.04f * timeScale, 0.01f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move4, 0.3f * timeScale, 0.1f * timeScale, 0.04f * timeScale, 0.06f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move5, 0.4f * timeScale, 0.05f * timeScale, 0.03f * timeScale, 0.02f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move6, 0.45f * timeScale, 0.05f * timeScale, 0.015f * timeScale, 0.035f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move7, 0.55f * timeScale, 0.1f * timeScale, 0.06f * timeScale, 0.04f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move8, 0.65f * timeScale, 0.1f * timeScale, 0.04f * timeScale, 0.06f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move9, 0.8f * timeScale, 0.1f * timeScale, 0.055f * timeScale, 0.045f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move10, 0.9f * timeScale, 0.1f * timeScale, 0.055f * timeScale, 0.045f * timeScale, time);
        }
        else
        {
            // Same timing slots as above, with the offsets in reverse order from 0.02 up to 0.11.
            animationHelper.AnimatePosition(sprite, defaultPosition, move10, 0 * timeScale, 0.1f * timeScale, 0.05f * timeScale, 0.05f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move9, 0.1f * timeScale, 0.1f * timeScale, 0.07f * timeScale, 0.03f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move8, 0.2f * timeScale, 0.05f * timeScale, 0.04f * timeScale, 0.01f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move7, 0.3f * timeScale, 0.1f * timeScale, 0.04f * timeScale, 0.06f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move6, 0.4f * timeScale, 0.05f * timeScale, 0.03f * timeScale, 0.02f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move5, 0.45f * timeScale, 0.05f * timeScale, 0.015f * timeScale, 0.035f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move4, 0.55f * timeScale, 0.1f * timeScale, 0.06f * timeScale, 0.04f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move3, 0.65f * timeScale, 0.1f * timeScale, 0.04f * timeScale, 0.06f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move2, 0.8f * timeScale, 0.1f * timeScale, 0.055f * timeScale, 0.045f * timeScale, time);
            animationHelper.AnimatePosition(sprite, defaultPosition, move1, 0.9f * timeScale, 0.1f * timeScale, 0.055f * timeScale, 0.045f * timeScale, time);
        }

        // Completion depends only on elapsed time, so the final step can run past 0.55 by up to
        // one dt. The sprite stays wherever the last AnimatePosition calls left it.
        if (time > animationLength)
        {
            return true;
        }
        
        return false;
    }
}
