/*
 * Plays a short idle bob on a tank lasting 1.1 × 0.3 = 0.33. Body, tracks, wheels and, unless
 * aiming, the head are offset and brought back inside single windows. Only positions are captured,
 * so cancelling restores positions alone.
 */
using UnityEngine;

public class TankAnimationIdle : TankAnimation
{

    static float timeScale = 0.3f;

    private Tank tank;
    private float time;
    private TankAnimationHelper animationHelper;

    /// <summary>
    /// When true, the head position segment is skipped each frame.
    /// </summary>
    bool aim;
    private float animationLength = 1.1f * timeScale;

    // animation displacement
    Vector2 barrelOffset = new Vector2(0f, 0f);
    Vector2 body2Offset = new Vector2(0f, 0.015f);
    Vector2 body3Offset = new Vector2(0f, 0.003f);

    Vector2 headOffset = new Vector2(0f, -0.02f);

    Vector2 tracksOffset = new Vector2(0f, 0.006f);

    Vector2 wheel1Offset = new Vector2(-0.005f, 0.015f);
    Vector2 wheel2Offset = new Vector2(0f, 0.018f);
    Vector2 wheel3Offset = new Vector2(0.007f, 0.018f);
    
    public TankAnimationIdle(bool aim)
    {
        this.aim = aim;
    }

    protected override void DoActivate(GameObject obj)
    {
        tank = obj.GetComponent<Tank>();
        // Only positions are saved, so calling rotation or scale methods on this helper would
        // index a null dictionary.
        animationHelper = new TankAnimationHelper(tank, true, false, false);

        time = 0;
    }

    protected override bool DoTransform(GameObject obj, float dt)
    {
        time += dt;

        if (!aim)
        {
            // Head window after scaling: starts at 0 and lasts 0.3, with 0.12 forward and 0.12
            // back.
            animationHelper.AnimatePosition(TankPart.Head, headOffset, 0f * timeScale, 1f * timeScale,
                                            0.4f * timeScale, 0.4f * timeScale, time);
        }

        // Body2 finishes at 0.21, while Body3, Tracks and the wheels run to 0.3, so the parts come
        // to rest at different times.
        animationHelper.AnimatePosition(TankPart.Body2, body2Offset, 0f * timeScale, 0.7f * timeScale,
                                        0.4f * timeScale, 0.3f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Body3, body3Offset, 0f * timeScale, 1f * timeScale,
                                        0.2f * timeScale, 0.4f * timeScale, time);

        animationHelper.AnimatePosition(TankPart.Tracks, tracksOffset, 0f * timeScale, 1f * timeScale,
                                        0.2f * timeScale, 0.2f * timeScale, time);

        animationHelper.AnimatePosition(TankPart.Wheel1, wheel1Offset, 0f * timeScale, 1f * timeScale,
                                        0.5f * timeScale, 0.5f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel2, wheel2Offset, 0f * timeScale, 1f * timeScale,
                                        0.5f * timeScale, 0.5f * timeScale, time);
        animationHelper.AnimatePosition(TankPart.Wheel3, wheel3Offset, 0f * timeScale, 1f * timeScale,
                                        0.5f * timeScale, 0.5f * timeScale, time);

        // Done on the first frame past 0.33; all windows end by 0.3.
        if (time > animationLength)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The null check covers a cancel before activation; otherwise parts go back to their saved
    /// positions and the tread stops.
    /// </summary>
    public override void HandleCancel()
    {
        if (animationHelper != null)
        {
            animationHelper.SetDefault();
        }
    }
}
