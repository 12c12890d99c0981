/*
 * Plays a one-shot sleeping animation on the zzz sprite: over about 2.48 seconds it grows the
 * sprite, drifts it in three steps, rocks it left and right and fades it. The constructor records
 * the sprite's starting scale, position and rotation; DoActivate resets the clock and the sprite's
 * fade, and each DoTransform call adds dt and drives AnimationHelper for every phase still
 * running. DoTransform returns true once the animation ends, after setting scale and position back
 * to the recorded values.
 */
using UnityEngine;

public class SleepAnimation : ITransform
{
    private tk2dSprite zzz;
    private float time = 0f;
    AnimationHelper animationHelper;

    private float defaultScale;
    private Vector2 defaultPosition;
    private float defaultRotation;

    private static float timeScale = 1.4f;
    /// <summary>
    /// 1.77 times 1.4 is about 2.48 seconds; every phase time below is also multiplied by
    /// timeScale.
    /// </summary>
    private float animationLength = 1.77f * timeScale;

    /// <summary>
    /// The drifts chain, so by the end the sprite has moved move1 + move2 + move3 = (0.7, 0.3) from
    /// its start.
    /// </summary>
    private Vector2 move1 = new Vector2(0.1f, 0.1f);
    private Vector2 move2 = new Vector2(0.2f, -0.2f);
    private Vector2 move3 = new Vector2(0.4f, 0.4f);
    /// <summary>
    /// Rotation targets for the rocking: left first, then right, then left again.
    /// </summary>
    private float left = 0.3f;
    private float right = -0.3f;
    private float scale = 1.5f;

    private float fade = 1f;

    public SleepAnimation(tk2dSprite zzzSprite)
    {
        zzz = zzzSprite;
        defaultScale = zzz.transform.localScale.x;
        defaultPosition = new Vector2(zzz.transform.localPosition.x, zzz.transform.localPosition.y);
        defaultRotation = zzz.transform.localRotation.z;
    }

    protected override void DoActivate(GameObject obj)
    {
        animationHelper = new AnimationHelper();

        zzz.color = animationHelper.Fade(1f);
        time = 0f;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        time += dt;

        if (time < 1f * timeScale)
        {
            // The scale phase runs only during the first 1.4 seconds (1 times timeScale).
            animationHelper.AnimateScale(zzz.gameObject, defaultScale, scale, 0f * timeScale, 1f * timeScale, time);
        }

        // Three position phases of 0.462 s each (0.33 times 1.4); each starts where the previous
        // ended, so the default position plus earlier moves is passed as its origin. After about
        // 1.39 s no position step runs.
        if (time < 0.33f * timeScale)
        {
            animationHelper.AnimatePosition(zzz.gameObject, defaultPosition, move1, 0f * timeScale, 0.33f * timeScale, time);
        }
        else if (time < 0.66f * timeScale)
        {
            animationHelper.AnimatePosition(zzz.gameObject, defaultPosition + move1, move2, 0.33f * timeScale, 0.33f * timeScale, time);
        }
        else if (time < 0.99f * timeScale)
        {
            animationHelper.AnimatePosition(zzz.gameObject, defaultPosition + move1 + move2, move3, 0.66f * timeScale, 0.33f * timeScale, time);
        }

        // Rotation has no upper time limit: the final left swing keeps being evaluated until the
        // animation ends.
        if (time < 0.33 * timeScale)
        {
            animationHelper.AnimateRotation(zzz.gameObject, defaultRotation, left, 0f * timeScale, 0.33f * timeScale, 0.18f * timeScale, 0.15f * timeScale, time);
        }
        else if (time < 0.66 * timeScale)
        {
            animationHelper.AnimateRotation(zzz.gameObject, defaultRotation, right, 0.33f * timeScale, 0.33f * timeScale, 0.18f * timeScale, 0.15f * timeScale, time);
        }
        else
        {
            animationHelper.AnimateRotation(zzz.gameObject, defaultRotation, left, 0.66f * timeScale, 0.33f * timeScale, 0.18f * timeScale, 0.15f * timeScale, time);
        }

        // Colour is recomputed every frame, with fade timings of 0.84 s and 0.56 s (0.6 and 0.4
        // times timeScale).
        zzz.color = animationHelper.AnimateFade(1f, 1f, 0.6f * timeScale, 0.4f * timeScale, time);

        // Past about 2.48 s, scale and position are reset to the constructor's values and true
        // ends the transform; rotation and colour are not reset here.
        if (time > animationLength)
        {
            animationHelper.AnimatePartScale(zzz.gameObject, defaultScale);
            animationHelper.AnimatePartPosition(zzz.gameObject, defaultPosition);
            return true;
        }

        return false;
    }
}
