/*
 * Angle arithmetic in radians on a circle, used for positions around the planet. ConverAngle folds
 * any angle into one 2π window. The distance and betweenness helpers normalise their inputs to [0,
 * 2π) first, so callers may pass unwrapped angles. Clockwise means a decreasing angle and
 * counterclockwise an increasing one.
 */
using UnityEngine;


public class CircleHelper
{
    public static float ToBaseAngle(float angle)
    {
        return ConverAngle(angle, 0);
    }

    /// <summary>
    /// Adds or subtracts 2π until angle lies in [start, start + 2π); for example ToBaseAngle(-π/2)
    /// returns 3π/2 and ToBaseAngle(2π) returns 0.
    /// </summary>
    public static float ConverAngle(float angle, float start)
    {
        while (angle >= (start + Mathf.PI * 2)){ angle -= Mathf.PI * 2; }
        while (angle < start){ angle += Mathf.PI * 2; }

        return angle;
    }

    /// <summary>
    /// Returns distance between two angles in closest direction, out - that direction
    /// </summary>
    public static float GetDistance(float angle1, float angle2, out RotateDirection dir)
    {
        float dist1 = GetDistance(angle1, angle2, RotateDirection.Clockwise);
        float dist2 = GetDistance(angle1, angle2, RotateDirection.Counterclockwise);

        // The comparison is strict, so equal distances, such as identical or exactly opposite
        // angles, report Counterclockwise.
        if (dist1 < dist2)
        {
            dir = RotateDirection.Clockwise;
            return dist1;
        }
        else
        {
            dir = RotateDirection.Counterclockwise;
            return dist2;
        }
    }
  
    public static float GetDistance(float angle1, float angle2, RotateDirection dir)
    {
        angle1 = ToBaseAngle(angle1);
        angle2 = ToBaseAngle(angle2);

        // Counterclockwise from a smaller angle, or clockwise from a larger one, needs no wrap;
        // otherwise the path crosses zero. For angle1 = 0.5 and angle2 = 6.0, clockwise gives 2π −
        // 5.5 ≈ 0.78 and counterclockwise gives 5.5.
        if ((angle1 <= angle2 && dir == RotateDirection.Counterclockwise) 
            || (angle1 >= angle2 && dir == RotateDirection.Clockwise))
        {
            return Mathf.Abs(angle2 - angle1);
        }
        else
        {
            return (Mathf.PI * 2) - Mathf.Abs(angle1 - angle2);
        }
    }

    /// <summary>
    /// Returns closest distance between to angles, direction not included
    /// </summary>
    public static float GetDistance(float angle1, float angle2)
    {
        return Mathf.Min(GetDistance(angle1, angle2, RotateDirection.Clockwise), GetDistance(angle1, angle2, RotateDirection.Counterclockwise));
    }

    public static float ToAngularUnit(float linearUnit, float radius)
    {
        return linearUnit / radius;
    }

    public static float ToLinearUnity(float angularUnit, float radius)
    {
        return radius * angularUnit;
    }

    public static bool IsBetween(float p, float a1, float a2, RotateDirection dir)
    {
        if (dir == RotateDirection.Counterclockwise)
        {
            // Clockwise reuses the counterclockwise test with the bounds swapped, since the
            // clockwise arc from a1 to a2 is the counterclockwise arc from a2 to a1.
            return IsBetweenCounterclockwise(a1, a2, p);
        }
        else
        {
            return IsBetweenCounterclockwise(a2, a1, p);
        }
    }

    private static bool IsBetweenCounterclockwise(float a1, float a2, float p)
    {
        a1 = ToBaseAngle(a1);
        a2 = ToBaseAngle(a2);
        p = ToBaseAngle(p);

        // Equal bounds count as the whole circle, so every p is between them; otherwise both
        // endpoints are excluded.
        if (a1 == a2)
        {
            return true;
        }

        if (a1 < a2)
        {
            return p > a1 && p < a2;
        }
        else
        {
            // The range wraps past zero: with a1 = 5.5 and a2 = 0.5, p = 6.0 and p = 0.2 are
            // inside and p = 3.0 is not.
            return p > a1 || p < a2;
        }
    }
}
