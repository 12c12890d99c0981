/*
 * Moves the parts of one tank relative to values captured when the helper is built, finding each
 * part by its child path under the tank. The constructor can store each part's local position,
 * rotation and scale in dictionaries keyed by TankPart, and it stops the track. Each per-part
 * Animate method looks the part up, adds its stored value as the base, and passes everything to
 * the GameObject overloads of AnimationHelper. Animation classes build one helper in DoActivate
 * and call these methods every frame with their running time. They call SetDefault on cancel to
 * put the captured values back.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankAnimationHelper : AnimationHelper
{
    /// <summary>
    /// Tank whose transform is the root of every child path searched in GetPart.
    /// </summary>
    private Tank tank;
    /// <summary>
    /// Holds the local x and y of each part at construction. It is null unless savePositions was
    /// true, and both AnimatePosition overloads index it, so they throw on a helper built without
    /// it.
    /// </summary>
    Dictionary<TankPart, Vector2> PartsInitialPositions;
    /// <summary>
    /// Holds localRotation.z, which is the z component of the rotation quaternion, not an angle. It
    /// is null unless saveRotation was true, and AnimateRotation needs it.
    /// </summary>
    Dictionary<TankPart, float> PartsInitialRotation;
    /// <summary>
    /// Only the x scale is kept, and it is later used as the base for both axes. It is null unless
    /// saveScale was true, and AnimateScale and AnimateBarrelShot need it.
    /// </summary>
    Dictionary<TankPart, float> PartsInitialScale;

    /// <summary>
    /// Component on the Tracks/Plane child whose trackSpeed drives the tread; AnimateTrack and
    /// SetDefault write it.
    /// </summary>
    TrackAnimation trackAnimation;

    Vector3 AxisZ = new Vector3(0, 0, 1);
    Vector2 ZeroVector = new Vector2(0, 0);
    

    public TankAnimationHelper(Tank tank, bool savePositions, bool saveRotation, bool saveScale)
    {
        this.tank = tank;

        if (savePositions)
        {
            PartsInitialPositions = new Dictionary<TankPart, Vector2>();

            // Walks every TankPart value, so each value needs a case in GetPart; the default case
            // returns null, and reading .transform on it would throw.
            foreach (TankPart tankPart in System.Enum.GetValues(typeof(TankPart)))
            {
                PartsInitialPositions.Add(tankPart, new Vector2(GetPart(tankPart).transform.localPosition.x,
                                                                GetPart(tankPart).transform.localPosition.y));
            }
        }

        if (saveRotation)
        {
            PartsInitialRotation = new Dictionary<TankPart, float>();

            foreach (TankPart tankPart in System.Enum.GetValues(typeof(TankPart)))
            {
                PartsInitialRotation.Add(tankPart, GetPart(tankPart).transform.localRotation.z);
            }
        }

        if (saveScale)
        {
            PartsInitialScale = new Dictionary<TankPart, float>();

            foreach (TankPart tankPart in System.Enum.GetValues(typeof(TankPart)))
            {
                PartsInitialScale.Add(tankPart, GetPart(tankPart).transform.localScale.x);
            }
        }

        if (trackAnimation == null)
        {
            // Finds the tread component and sets its speed to 0, so the tread starts stopped.
            trackAnimation = tank.transform.FindChild("Tracks/Plane").gameObject.GetComponent<TrackAnimation>();
            trackAnimation.trackSpeed = 0;
        }
    }

    /// <summary>
    /// Puts back every captured value and skips any dictionary left null, so only the kinds saved
    /// in the constructor are restored; the tread is also stopped.
    /// </summary>
    public void SetDefault()
    {
        foreach (TankPart tankPart in System.Enum.GetValues(typeof(TankPart)))
        {
            GameObject part = GetPart(tankPart);

            if (PartsInitialPositions != null)
            {
                AnimatePartPosition(part, PartsInitialPositions[tankPart]);
            }
            if (PartsInitialRotation != null)
            {
                // The barrel and the three wheels keep their current rotation, so wheel spin built
                // up through RotatePart is not undone here.
                if ((tankPart != TankPart.Barrel) &&
                    (tankPart != TankPart.Wheel1) &&
                    (tankPart != TankPart.Wheel2) &&
                    (tankPart != TankPart.Wheel3))
                {
                    AnimatePartRotation(part, PartsInitialRotation[tankPart]);
                }
            }
            if (PartsInitialScale != null)
            {
                AnimatePartScale(part, PartsInitialScale[tankPart]);
            }            
        }
        trackAnimation.trackSpeed = 0f;
    }

    public void RotatePart(TankPart tankPart, float angle)
    {
        RotatePart(GetPart(tankPart), angle);
    }

    /// <summary>
    /// Both AnimatePosition overloads use the saved local position as the base for the offset; the
    /// longer overload also passes forward and back durations.
    /// </summary>
    public void AnimatePosition(TankPart tankPart, Vector2 offset,
                                float timeStart, float animLength, float timeAct)
    {
        AnimatePosition(GetPart(tankPart),
                        PartsInitialPositions[tankPart],
                        offset,
                        timeStart,
                        animLength,
                        timeAct);
    }

    public void AnimatePosition(TankPart tankPart, Vector2 offset,
                                float timeStart, float animLength, float animForwardLength,
                                float animBackLength, float timeAct)
    {
        AnimatePosition(GetPart(tankPart),
                        PartsInitialPositions[tankPart],
                        offset,
                        timeStart,
                        animLength,
                        animForwardLength,
                        animBackLength,
                        timeAct);
    }

    /// <summary>
    /// Rotation versions of the position overloads, using the saved rotation value as the base.
    /// </summary>
    public void AnimateRotation(TankPart tankPart, float angle,
                                float timeStart, float animLength, float timeAct)
    {
        AnimateRotation(GetPart(tankPart),
                        PartsInitialRotation[tankPart],
                        angle,
                        timeStart,
                        animLength,
                        timeAct);
    }

    public void AnimateRotation(TankPart tankPart, float angle,
                                float timeStart, float animLength, float animForwardLength,
                                float animBackLength, float timeAct)
    {
        AnimateRotation(GetPart(tankPart),
                        PartsInitialRotation[tankPart],
                        angle,
                        timeStart,
                        animLength,
                        animForwardLength,
                        animBackLength,
                        timeAct);
    }

    /// <summary>
    /// Uses the single saved x scale as the base for both scalex and scaley.
    /// </summary>
    public void AnimateScale(TankPart tankPart, float scalex, float scaley, 
                                float timeStart, float animLength, float animForwardLength,
                                float animBackLength, float timeAct)
    {
        AnimateScale(GetPart(tankPart),
                        PartsInitialScale[tankPart],
                        scalex,
                        scaley,
                        timeStart,
                        animLength,
                        animForwardLength,
                        animBackLength,
                        timeAct);
    }

    /// <summary>
    /// Plays a scale pulse in four quarters on the barrel around its saved scale s. Each quarter
    /// lasts q = animLength / 4, and percent runs from 0 to 1 inside it. Nothing happens before
    /// timeStart.
    /// </summary>
    public void AnimateBarrelShot(float scalex, float scaley, 
                                float timeStart, float animLength, float timeAct)
    {

        TankPart tankPart = TankPart.Barrel;
        GameObject part = GetPart(tankPart);

        if (timeAct >= timeStart)
        {
            if (timeAct < timeStart + animLength)// time is in the animation time
            {
                if (timeAct <= timeStart + animLength / 4)// time is in the "shot" time
                {

                    // Example with s = 1, scalex = 0.3, scaley = 0.2, animLength = 0.4 (so q =
                    // 0.1) and timeStart = 0. At timeAct = 0.05, percent = 0.5, scaleX = 0.2 and
                    // scaleY = 0.1, giving (1.2, 1.1). At 0.1 the scale reaches (1.1, 1.2).
                    float percent = (timeAct - timeStart) / (animLength / 4);
                    float scaleX = scalex - 0.2f * percent;
                    float scaleY = scaley * percent;

                    AnimatePartScale(part,
                                    scaleX + PartsInitialScale[tankPart],
                                    scaleY + PartsInitialScale[tankPart]);
                }
                else
                {
                    if (timeAct <= timeStart + animLength / 4 * 2)
                    {
                        // Second quarter, same example at timeAct = 0.2: percent = 1, scaleX = 0.1
                        // and scaleY = 0.2. That gives 1 + 0.3 - 0.2 - 0.1 = 1 and 1 + 0.2 - 0.2 =
                        // 1, so the barrel is back at s.
                        float percent = (timeAct - timeStart - animLength / 4) / (animLength / 4);
                        float scaleX = scalex - 0.2f * percent;
                        float scaleY = scaley * percent;

                        AnimatePartScale(part,
                                         PartsInitialScale[tankPart] + scalex - 0.2f - scaleX,
                                         PartsInitialScale[tankPart] + scaley - scaleY);
                    }
                    else
                    {
                        if (timeAct <= timeStart + animLength / 4 * 3)
                        {
                            // Third quarter shrinks below s; in the example the scale goes from
                            // (1, 1) to (0.7, 0.8) at percent 1.
                            float percent = (timeAct - timeStart - animLength / 4 * 2) / (animLength / 4);
                            float scaleX = -scalex * percent;
                            float scaleY = -scaley * percent;

                            AnimatePartScale(part,
                                            scaleX + PartsInitialScale[tankPart],
                                            scaleY + PartsInitialScale[tankPart]);
                        }
                        else
                        {
                            // Fourth quarter grows back from s - scalex to s, since the value is s
                            // - scalex + scalex * percent; the percent guard keeps it from passing
                            // s.
                            float percent = (timeAct - timeStart - animLength / 4 * 3) / (animLength / 4);
                            float scaleX = -scalex * percent;
                            float scaleY = -scaley * percent;
                            if (percent <= 1)
                            {
                                AnimatePartScale(part,
                                                 PartsInitialScale[tankPart] - scalex - scaleX,
                                                 PartsInitialScale[tankPart] - scaley - scaleY);
                            }
                        }
                    }
                }
            }
            else
            {
                // Once the window has passed, each call sets the barrel to s on both axes, so a
                // late frame cannot leave it part-way through the pulse.
                if (timeAct >= timeStart + animLength)
                {
                    AnimatePartScale(part,
                                     PartsInitialScale[tankPart],
                                     PartsInitialScale[tankPart]);
                }
            }
        }
    }

    public void AnimateTrack(float speed)
    {
        if (trackAnimation == null)
        {
            trackAnimation = tank.transform.FindChild("Tracks/Plane").gameObject.GetComponent<TrackAnimation>();
        }
        trackAnimation.trackSpeed = speed;
    }

    #region Get tank parts

    /// <summary>
    /// The barrel is a child of Head, so its local values are relative to Head and it follows any
    /// Head motion; the other parts are direct children of the tank.
    /// </summary>
    private GameObject GetPart(TankPart tankPart)
    {
        switch (tankPart)
        {
            case TankPart.Barrel:
                return tank.transform.FindChild("Head/Barrel").gameObject;

            case TankPart.Body2:
                return tank.transform.FindChild("Body2").gameObject;

            case TankPart.Body3:
                return tank.transform.FindChild("Body3").gameObject;

            case TankPart.Head:
                return tank.transform.FindChild("Head").gameObject;

            case TankPart.Tracks:
                return tank.transform.FindChild("Tracks").gameObject;

            case TankPart.Wheel1:
                return tank.transform.FindChild("Wheel1").gameObject;

            case TankPart.Wheel2:
                return tank.transform.FindChild("Wheel2").gameObject;

            case TankPart.Wheel3:
                return tank.transform.FindChild("Wheel3").gameObject;

            default:
                return null;
        }
    }
    #endregion
}
