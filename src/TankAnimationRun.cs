/*
 * Plays one run cycle of length 1 for a tank. Every frame the wheels spin and the tread moves in a
 * direction set at construction. Unless onlyRotateWheel is set, the head, body and tracks also bob
 * through timed position segments. Positions and rotations are captured at activation. On cancel
 * they are restored, except wheel and barrel rotation, and the tread is stopped.
 */
using UnityEngine;

public class TankAnimationRun : TankAnimation
{
    static float timeScale = 1f;
    float animationLength = 1f * timeScale;

    // animation displacement
    Vector2 body2Offset1 = new Vector2(0f, 0.02f);
    Vector2 body2Offset2 = new Vector2(0f, 0.03f);
    Vector2 body2Offset3 = new Vector2(0f, -0.02f);
    Vector2 body3Offset = new Vector2(0f, 0.015f);

    Vector2 headOffset1 = new Vector2(0f, 0.015f);
    Vector2 headOffset2 = new Vector2(0f, -0.02f);
    Vector2 headOffset3 = new Vector2(0f, 0.01f);
    Vector2 headOffset4 = new Vector2(0f, -0.005f);

    Vector2 tracksOffset = new Vector2(0f, 0.015f);


    // animation rotation
    float direction;
    /// <summary>
    /// Angle passed to RotatePart for each wheel on every frame, whatever dt is; direction is set
    /// to -1 or +1 by the constructor and multiplies it.
    /// </summary>
    float wheelRotation = 0.12f;

    private Tank tank;
    private float time;
    private TankAnimationHelper animationHelper;

    bool onlyRotateWheel;

    /// <summary>
    /// Left gives -1, any other direction +1, flipping wheel spin and track speed.
    /// </summary>
    public TankAnimationRun(TankDirection trd, bool onlyRotateWheel)
    {
        if (trd == TankDirection.Left)
        {
            direction = -1;
        }
        else
        {
            direction = 1;
        }
        this.onlyRotateWheel = onlyRotateWheel;
    }

    protected override void DoActivate(GameObject obj)
    {
        tank = obj.GetComponent<Tank>();
        // Rotation is captured, but SetDefault skips the wheels, which are the only parts rotated
        // here, so cancelling leaves the wheel spin in place.
        animationHelper = new TankAnimationHelper(tank, true, true, false);
        time = 0;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        time += dt;

        if (!onlyRotateWheel)
        {
            // Head segments are listed out of time order but cover 0–0.3, 0.3–0.5, 0.5–0.7 and
            // 0.7–1.0, ending at animationLength.
            animationHelper.AnimatePosition(TankPart.Head, headOffset2, 0f * timeScale, 0.3f * timeScale,
                                            0.2f * timeScale, 0.1f * timeScale, time);
            animationHelper.AnimatePosition(TankPart.Head, headOffset3, 0.3f * timeScale, 0.2f * timeScale,
                                            0.1f * timeScale, 0.1f * timeScale, time);
            animationHelper.AnimatePosition(TankPart.Head, headOffset4, 0.5f * timeScale, 0.2f * timeScale,
                                            0.1f * timeScale, 0.1f * timeScale, time);
            animationHelper.AnimatePosition(TankPart.Head, headOffset1, 0.7f * timeScale, 0.3f * timeScale,
                                            0.1f * timeScale, 0.2f * timeScale, time);

            animationHelper.AnimatePosition(TankPart.Body2, body2Offset1, 0f * timeScale, 0.2f * timeScale,
                                            0.1f * timeScale, 0.1f * timeScale, time);
            animationHelper.AnimatePosition(TankPart.Body2, body2Offset2, 0.2f * timeScale, 0.4f * timeScale,
                                            0.1f * timeScale, 0.3f * timeScale, time);
            animationHelper.AnimatePosition(TankPart.Body2, body2Offset3, 0.6f * timeScale, 0.4f * timeScale,
                                            0.1f * timeScale, 0.3f * timeScale, time);

            animationHelper.AnimatePosition(TankPart.Body3, body3Offset, 0f * timeScale, 1f * timeScale,
                                            0.4f * timeScale, 0.4f * timeScale, time);

            // The same tracks offset plays twice, at 0.35–0.55 and at 0.6–0.8, with a gap between.
            animationHelper.AnimatePosition(TankPart.Tracks, tracksOffset, 0.35f * timeScale, 0.2f * timeScale,
                                            0.1f * timeScale, 0.1f * timeScale, time);
            animationHelper.AnimatePosition(TankPart.Tracks, tracksOffset, 0.6f * timeScale, 0.2f * timeScale,
                                            0.1f * timeScale, 0.1f * timeScale, time);
        }

        // Wheels and tread run even when onlyRotateWheel is true. For Left, direction = -1 gives
        // -0.12 per wheel call and a tread speed of +0.12.
        animationHelper.RotatePart(TankPart.Wheel1, direction * wheelRotation);
        animationHelper.RotatePart(TankPart.Wheel2, direction * wheelRotation);
        animationHelper.RotatePart(TankPart.Wheel3, direction * wheelRotation);

        animationHelper.AnimateTrack(-direction * wheelRotation);

        // The tread keeps its last speed after completion; only SetDefault sets it back to 0.
        if (time > animationLength)
        {
            return true;
        }
        return false;
    }

    public override void HandleCancel()
    {
        if (animationHelper != null)
        {
            animationHelper.SetDefault();
        }
    }
}
