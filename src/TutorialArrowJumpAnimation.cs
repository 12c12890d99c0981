/*
 * Plays one jump of the tutorial arrow as an ITransform. On activation it records the Sprite
 * child's local position and x scale. Each DoTransform advances its own clock and lets
 * AnimationHelper offset the position by move and the scale by scalex and scaley. Past
 * animationLength it restores the recorded position and scale and returns true to end the
 * transform; HandleCancel performs the same restore.
 */
using UnityEngine;

public class TutorialArrowJumpAnimation : ITransform
{
    private static float timeScale = 0.8f;

    private GameObject arrow;
    private float time;
    private AnimationHelper animationHelper;
    private Vector2 startPosition;
    private float startScale;

    /// <summary>
    /// With timeScale 0.8, a jump lasts 1.2 × 0.8 = 0.96 s; every timing argument below is scaled
    /// by the same factor.
    /// </summary>
    private float animationLength = 1.2f * timeScale;

    private float scalex = 0.4f;
    private float scaley = -0.4f;
    private Vector2 move = new Vector2(0.1f, 0.3f);

    public TutorialArrowJumpAnimation()
        : base()
    {
    }

    protected override void DoActivate(GameObject obj)
    {
        this.arrow = obj.transform.FindChild("Sprite").gameObject;
        this.startPosition = new Vector2(this.arrow.transform.localPosition.x, this.arrow.transform.localPosition.y);
        this.startScale = this.arrow.transform.localScale.x;
        this.animationHelper = new AnimationHelper();
        
        this.time = 0.0f;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        this.time += dt;

        this.animationHelper.AnimatePosition(
            this.arrow,
            this.startPosition,
            this.move,
            0,
            0.8f * timeScale,
            0.4f * timeScale,
            0.4f * timeScale,
            this.time);

        this.animationHelper.AnimateScale(
            this.arrow,
            this.startScale,
            this.scalex,
            this.scaley,
            0.8f * timeScale,
            0.3f * timeScale,
            0.1f * timeScale,
            0.1f * timeScale,
            this.time);

        if (this.time > this.animationLength)
        {
            this.animationHelper.AnimatePartPosition(this.arrow, this.startPosition);
            // The start scale was read from x alone, so the restore applies it uniformly to all
            // three axes.
            this.arrow.transform.localScale = new Vector3(this.startScale, this.startScale, this.startScale);
            return true;
        }

        return false;
    }

    public void HandleCancel()
    {
        if (this.arrow != null)
        {
            this.animationHelper.AnimatePartPosition(this.arrow, this.startPosition);
            this.arrow.transform.localScale = new Vector3(this.startScale, this.startScale, this.startScale);
        }
    }
}
