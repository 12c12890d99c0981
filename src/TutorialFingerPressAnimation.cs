/*
 * Plays one press pulse of the tutorial finger. Each frame it scales the Press child toward 0.9
 * and sets its tk2dSprite colour from AnimateFade. After animationLength it restores the recorded
 * scale and ends.
 */
using UnityEngine;

public class TutorialFingerPressAnimation : ITransform
{
    private static float timeScale = 0.5f;

    private GameObject press;
    private float time;
    private AnimationHelper animationHelper;
    private Vector3 defaultPressScale;

    /// <summary>
    /// With timeScale 0.5, the pulse lasts 1.1 × 0.5 = 0.55 s.
    /// </summary>
    private float animationLength = 1.1f * timeScale;

    private float scale = 0.9f;

    public TutorialFingerPressAnimation()
        : base()
    {
    }

    protected override void DoActivate(GameObject obj)
    {
        this.press = obj.transform.FindChild("Press").gameObject;
        this.defaultPressScale = this.press.transform.localScale;

        this.animationHelper = new AnimationHelper();

        this.time = 0.0f;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        this.time += dt;

        this.animationHelper.AnimateScale(
            this.press,
            this.defaultPressScale.x,
            this.scale,
            this.scale,
            0 * timeScale,
            1f * timeScale,
            this.time);

        this.press.transform.GetComponent<tk2dSprite>().color = this.animationHelper.AnimateFade(1.0f, 1f, 0.6f * timeScale, 0.4f * timeScale, this.time);

        if (this.time > this.animationLength)
        {
            // Only the scale is restored; the colour keeps the last value that AnimateFade
            // returned, and HandleCancel likewise resets the scale alone.
            this.press.transform.localScale = this.defaultPressScale;
            return true;
        }

        return false;
    }

    public void HandleCancel()
    {
        if (this.press != null)
        {
            this.press.transform.localScale = this.defaultPressScale;
        }
    }
}
