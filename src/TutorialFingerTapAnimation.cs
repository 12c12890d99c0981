/*
 * Tap animation applied to the finger object itself. Each frame, AnimateScale scales it from its
 * recorded scale. Once animationLength has passed, the recorded scale is put back and the
 * transform ends. The constructor flag selects either a tap pulse or a shorter scale-up to twice
 * the size.
 */
using UnityEngine;

public class TutorialFingerTapAnimation : ITransform
{
    private static float timeScale = 1.5f;

    private GameObject finger;
    private float time;
    private AnimationHelper animationHelper;
    private float animationLength = 1.02f * timeScale;

    private Vector3 defaultScale;

    private float scale = 1f;

    private bool onlyScaleUp;

    /// <summary>
    /// The flag must be set at construction, because it changes both the length and the target
    /// scale. By default the animation runs 1.02 × 1.5 = 1.53 s at scale 1; with scale-up only, it
    /// runs 0.6 × 1.5 = 0.9 s at scale 2.
    /// </summary>
    public TutorialFingerTapAnimation(bool onlyScaleUp)
        : base()
    {
        this.onlyScaleUp = onlyScaleUp;
        if( this.onlyScaleUp )
        {
            this.animationLength = 0.6f * timeScale;
            this.scale = 2f;
        }
    }

    protected override void DoActivate(GameObject obj)
    {
        this.finger = obj;
        this.defaultScale = this.finger.transform.localScale;
        this.animationHelper = new AnimationHelper();

        this.time = 0.0f;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        this.time += dt;

        if (!this.onlyScaleUp)
        {
            this.animationHelper.AnimateScale(
            this.finger,
            this.defaultScale.x,
            this.scale,
            this.scale,
            0 * timeScale,
            1f * timeScale,
            0.5f * timeScale,
            0.5f * timeScale,
            this.time);
        }
        else
        {
            this.animationHelper.AnimateScale(
            this.finger,
            this.defaultScale.x,
            this.scale,
            this.scale,
            0 * timeScale,
            0.58f * timeScale,
            0.55f * timeScale,
            0.03f * timeScale,
            this.time);
        }

        if (this.time > this.animationLength)
        {
            this.finger.transform.localScale = this.defaultScale;
            return true;
        }

        return false;
    }

    public void HandleCancel()
    {
        if (this.finger != null)
        {
            this.finger.transform.localScale = this.defaultScale;
        }
    }
}
