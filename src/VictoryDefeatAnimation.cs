/*
 * One pass of the banner's pulse, run by TransformManager: DoActivate finds the child objects and
 * records their starting position, rotation or scale, and each DoTransform adds dt to a clock and
 * asks AnimationHelper to offset those parts from the recorded values. Wings exist only in the
 * victory layout, so every wing lookup and wing call sits behind the victory flag, while the mark
 * is the crown on victory and the skull on defeat. The pass reports completion once the clock
 * passes animationLength.
 */
using UnityEngine;

public class VictoryDefeatAnimation : ITransform
{
    private GameObject transparent;
    private GameObject text;
    private GameObject leftWing;
    private GameObject rightWing;
    private GameObject mark;
    private GameObject leftLine;
    private GameObject rightLine;
    /// <summary>
    /// Values captured in DoActivate and passed to every AnimationHelper call as the base.
    /// </summary>
    private float defaultTransparentScale;
    private Vector2 defaultTextPosition;
    private float defaultLeftWingRotation;
    private float defaultRightWingRotation;
    private Vector2 defaultMarkPosition;
    private float defaultLeftLineRotation;
    private float defaultRightLineRotation;

    /// <summary>
    /// Shared multiplier for every timing argument and for animationLength, so changing it
    /// stretches or shrinks the whole pass evenly.
    /// </summary>
    private static float timeScale = 0.8f;
    /// <summary>
    /// 1.05 × 0.8 = 0.84, slightly above the largest timing argument used, 1 × timeScale = 0.8.
    /// </summary>
    private float animationLength = 1.05f * timeScale;
    private float transparentScale = 0.015f;
    private Vector2 textPosition = new Vector2(0, 0.015f);
    private float wingRotation = 0.025f;
    private Vector2 crownPosition = new Vector2(0.002f, -0.015f);
    private Vector2 skullPosition = new Vector2(0.002f, -0.027f);
    private float lineRotation = -0.025f;

    private float time;
    private AnimationHelper animationHelper;
    private bool victory;

    public VictoryDefeatAnimation(bool victory)
    {
        this.victory = victory;
    }

    protected override void DoActivate(GameObject obj)
    {
        animationHelper = new AnimationHelper();

        // The clock restarts at zero on each activation.
        time = 0;

        transparent = obj.transform.FindChild("Transparent").gameObject;
        text = obj.transform.FindChild("Transparent/Text").gameObject;
        if (victory)
        {
            leftWing = obj.transform.FindChild("LeftWing").gameObject;
            rightWing = obj.transform.FindChild("RightWing").gameObject;
            mark = obj.transform.FindChild("Crown").gameObject;
        }
        else
        {
            mark = obj.transform.FindChild("Skull").gameObject;
        }
        leftLine = obj.transform.FindChild("LeftLine").gameObject;
        rightLine = obj.transform.FindChild("RightLine").gameObject;

		defaultTransparentScale = transparent.transform.localScale.x;
        defaultTextPosition = new Vector2(text.transform.localPosition.x, text.transform.localPosition.y);
        if (victory)
        {
            // These read the z component of the local rotation quaternion, not an angle in
            // degrees, and that value is the base passed to AnimateRotation.
            defaultLeftWingRotation = leftWing.transform.localRotation.z;
            defaultRightWingRotation = rightWing.transform.localRotation.z;
        }
        defaultMarkPosition = new Vector2(mark.transform.localPosition.x, mark.transform.localPosition.y);
        defaultLeftLineRotation = leftLine.transform.localRotation.z;
        defaultRightLineRotation = rightLine.transform.localRotation.z;
    }

	protected override bool DoTransform (GameObject obj, float dt)
	{
        time += dt;

        // Every call gets the running time, and all timing arguments are multiplied by timeScale,
        // so at 0.8 the values 1, 0.5, 0.4 and 0.25 become 0.8, 0.4, 0.32 and 0.2.
        animationHelper.AnimatePosition(text, defaultTextPosition, textPosition, 0 * timeScale, 1 * timeScale, 0.5f * timeScale, 0.5f * timeScale, time);
        if (victory)
            animationHelper.AnimatePosition(mark, defaultMarkPosition, crownPosition, 0 * timeScale, 1 * timeScale, 0.5f * timeScale, 0.5f * timeScale, time);
        else
            animationHelper.AnimatePosition(mark, defaultMarkPosition, skullPosition, 0 * timeScale, 1 * timeScale, 0.5f * timeScale, 0.5f * timeScale, time);
        if (victory)
        {
            // Each wing gets two calls with opposite offsets, +wingRotation with a first timing
            // argument of 0 and -wingRotation with 0.5 × 0.8 = 0.4.
            animationHelper.AnimateRotation(leftWing, defaultLeftWingRotation, wingRotation, 0 * timeScale, 0.5f * timeScale, 0.25f * timeScale, 0.25f * timeScale, time);
            animationHelper.AnimateRotation(rightWing, defaultRightWingRotation, wingRotation, 0 * timeScale, 0.5f * timeScale, 0.25f * timeScale, 0.25f * timeScale, time);
            animationHelper.AnimateRotation(leftWing, defaultLeftWingRotation, -wingRotation, 0.5f * timeScale, 0.5f * timeScale, 0.25f * timeScale, 0.25f * timeScale, time);
            animationHelper.AnimateRotation(rightWing, defaultRightWingRotation, -wingRotation, 0.5f * timeScale, 0.5f * timeScale, 0.25f * timeScale, 0.25f * timeScale, time);
        }
        // The lines turn in opposite directions: left by lineRotation, right by its negation.
        animationHelper.AnimateRotation(leftLine, defaultLeftLineRotation, lineRotation, 0 * timeScale, 1 * timeScale, 0.5f * timeScale, 0.5f * timeScale, time);
        animationHelper.AnimateRotation(rightLine, defaultRightLineRotation, -lineRotation, 0 * timeScale, 1 * timeScale, 0.5f * timeScale, 0.5f * timeScale, time);
        animationHelper.AnimateScale(transparent, defaultTransparentScale, transparentScale, 0 * timeScale, 1 * timeScale, 0.4f * timeScale, 0.4f * timeScale, time);

        // Stays false until the clock exceeds 0.84; with steady dt of 0.05 the 16th call reaches
        // 0.80 and the 17th, at 0.85, is the first to return true.
        if (time > animationLength)
            return true;

        return false;
    }
}
