/*
 * Plays a hit reaction on a tank by displacing, rotating and scaling its head, body, tracks and
 * wheels through many short timed segments. DoActivate stores positions, rotations and scales in a
 * new TankAnimationHelper and resets the clock. Each frame, DoTransform adds dt and issues every
 * segment call with the running time, and the helper works from that time. DoTransform reports
 * completion once the time passes animationLength. HandleCancel restores the captured state once
 * activation has happened.
 */
using UnityEngine;

public class TankAnimationHit : TankAnimation
{
    private Tank tank;

    private float time;
    private TankAnimationHelper animationHelper;

    /// <summary>
    /// Multiplies every start time and duration below, so raising it slows the whole animation
    /// evenly; animationLength becomes 1.1 × 1.2 = 1.32.
    /// </summary>
    static float timeScale = 1.2f;
    private float animationLength = 1.1f * timeScale;

    // animation displacement
    Vector2 body2Offset = new Vector2(0f, -0.05f);
    Vector2 body3Offset = new Vector2(0f, -0.025f);

    Vector2 headOffset1 = new Vector2(-0.02f, -0.065f);
    Vector2 headOffset2 = new Vector2(0.1f, -0.055f);
    Vector2 headOffset3 = new Vector2(-0.06f, -0.035f);
    Vector2 headOffset4 = new Vector2(0.01f, -0.005f);

    Vector2 tracksOffset = new Vector2(0.01f, -0.015f);

    /// <summary>
    /// The wheel offsets form four sets that play back to back after scaling: the unnumbered set at
    /// 0–0.18, set 1 at 0.18–0.42, set 2 at 0.42–0.66 and set 3 at 0.66–0.9.
    /// </summary>
    Vector2 wheel1Offset = new Vector2(-0.06f, -0.07f);
    Vector2 wheel2Offset = new Vector2(0f, -0.1f);
    Vector2 wheel3Offset = new Vector2(0.05f, -0.08f);

    Vector2 wheel1Offset1 = new Vector2(0.04f, (0.01f + 0.035f));
    Vector2 wheel2Offset1 = new Vector2(0f, (0.01f + 0.06f));
    Vector2 wheel3Offset1 = new Vector2(-0.035f, (0.01f + 0.04f));

    Vector2 wheel1Offset2 = new Vector2(-0.025f, -0.03f);
    Vector2 wheel2Offset2 = new Vector2(0f, -0.06f);
    Vector2 wheel3Offset2 = new Vector2(0.02f, -0.035f);

    Vector2 wheel1Offset3 = new Vector2(0.015f, (0.005f + 0.01f));
    Vector2 wheel2Offset3 = new Vector2(0f, (0.005f + 0.035f));
    Vector2 wheel3Offset3 = new Vector2(-0.01f, (0.005f + 0.015f));

    // animation scale
    float body2Scale = -0.1f;
    float body3Scale = 0.01f;
    float headScale = -0.1f;
    float tracksScale = 0.01f;

    // animation rotation
    float body2Rotation0 = 0.09f;
    float body2Rotation1 = -0.07f;
    float body2Rotation2 = 0.06f;
    float body2Rotation3 = -0.05f;
    float body2Rotation4 = 0.04f;

    float body3Rotation = -0.05f;

    /// <summary>
    /// Head rotations alternate in sign and shrink in size, as body2Rotation0 to body2Rotation4 do,
    /// and each is used in its own back-to-back window.
    /// </summary>
    float headRotation1 = 0.12f;
    float headRotation2 = -0.12f;
    float headRotation3 = 0.09f;
    float headRotation4 = -0.07f;
    float headRotation5 = 0.055f;

    protected override void DoActivate(GameObject obj)
    {
        tank = obj.GetComponent<Tank>();

        // All three kinds of value are saved because this animation moves, rotates and scales
        // parts, and SetDefault can only restore what was saved.
        animationHelper = new TankAnimationHelper(tank, true, true, true);

        // Resets the clock so each activation starts from the first segment.
        time = 0;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        time += dt;

        // Head segments follow one another in time after scaling: 0–0.18, 0.18–0.42, 0.42–0.6 and
        // 0.6–0.78. For example, headOffset2 starts at 0.15 × 1.2 = 0.18 and runs 0.24, with 0.12
        // forward and 0.12 back.
        animationHelper.AnimatePosition(TankPart.Head, headOffset1, 0f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Head, headOffset2, 0.15f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Head, headOffset3, 0.35f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Head, headOffset4, 0.5f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);

        // Body2 and Body3 start together, but Body3 lasts longer (1.2 against 0.72), so Body3
        // keeps moving after Body2 finishes.
        animationHelper.AnimatePosition(TankPart.Body2, body2Offset, 0f * timeScale, 0.6f * timeScale, 0.1f * timeScale, 0.5f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Body3, body3Offset, 0f * timeScale, 1f * timeScale, 0.1f * timeScale, 0.5f * timeScale, time);

        animationHelper.AnimatePosition(TankPart.Tracks, tracksOffset, 0.1f * timeScale, 0.4f * timeScale, 0.1f * timeScale, 0.3f * timeScale, time);

        animationHelper.AnimatePosition(TankPart.Wheel1, wheel1Offset, 0f * timeScale, 0.15f * timeScale, 0.03f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel2, wheel2Offset, 0f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel3, wheel3Offset, 0f * timeScale, 0.15f * timeScale, 0.03f * timeScale, 0.1f * timeScale, time);

        animationHelper.AnimatePosition(TankPart.Wheel1, wheel1Offset1, 0.15f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel2, wheel2Offset1, 0.15f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel3, wheel3Offset1, 0.15f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);

        animationHelper.AnimatePosition(TankPart.Wheel1, wheel1Offset2, 0.35f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel2, wheel2Offset2, 0.35f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel3, wheel3Offset2, 0.35f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);

        animationHelper.AnimatePosition(TankPart.Wheel1, wheel1Offset3, 0.55f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel2, wheel2Offset3, 0.55f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel3, wheel3Offset3, 0.55f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);

        // Body2 rotation windows run 0.06–0.18, 0.18–0.36, 0.36–0.54, 0.54–0.72 and 0.72–0.9 after
        // scaling, one per value from body2Rotation0 to body2Rotation4.
        animationHelper.AnimateRotation(TankPart.Body2, body2Rotation0, 0.05f * timeScale, 0.1f * timeScale, 0.05f * timeScale, 0.05f * timeScale, time);
        animationHelper.AnimateRotation(TankPart.Body2, body2Rotation1, 0.15f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimateRotation(TankPart.Body2, body2Rotation2, 0.3f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimateRotation(TankPart.Body2, body2Rotation3, 0.45f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimateRotation(TankPart.Body2, body2Rotation4, 0.6f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);

        animationHelper.AnimateRotation(TankPart.Body3, body3Rotation, 0.05f * timeScale, 0.7f * timeScale, 0.1f * timeScale, 0.6f * timeScale, time);

        animationHelper.AnimateRotation(TankPart.Head, headRotation1, 0f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimateRotation(TankPart.Head, headRotation2, 0.15f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimateRotation(TankPart.Head, headRotation3, 0.3f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimateRotation(TankPart.Head, headRotation4, 0.45f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimateRotation(TankPart.Head, headRotation5, 0.6f * timeScale, 0.15f * timeScale, 0.05f * timeScale, 0.1f * timeScale, time);

        // Passes the same value for both axes, so the scale changes evenly.
        animationHelper.AnimateScale(TankPart.Body3, body3Scale, body3Scale, 0f * timeScale, 0.2f * timeScale, 0.1f * timeScale, 0.1f * timeScale, time);
        animationHelper.AnimateScale(TankPart.Tracks, tracksScale, tracksScale, 0f * timeScale, 0.4f * timeScale, 0.2f * timeScale, 0.1f * timeScale, time);


        // The test is strictly greater, so a frame landing exactly on 1.32 is not yet done; every
        // segment ends by 1.2, before this point.
        if (time > animationLength)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// animationHelper is null until DoActivate runs, hence the check. After that, every part
    /// returns to its captured position, rotation (except barrel and wheels) and scale, and the
    /// tread stops.
    /// </summary>
    public override void HandleCancel()
    {
        if (animationHelper != null)
        {
            animationHelper.SetDefault();
        }
    }
}
