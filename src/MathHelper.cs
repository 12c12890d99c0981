using UnityEngine;

/// <summary>
/// Small numeric helpers and the conversions between the 2-D plane of the game and Unity's 3-D
/// vectors. The conversions are extension methods, so they read as v.ToVector2().
/// </summary>
public static class MathHelper
{
    #region Public methods

    /// <summary>
    /// Clamps value into [min, max]; min wins when the bounds cross.
    /// </summary>
    public static float Bound(float value, float min, float max)
    {
        if (value > max)
        {
            value = max;
        }
        if (value < min)
        {
            value = min;
        }
        return value;
    }

    /// <summary>
    /// Linear interpolation that does not clamp t, so t outside [0, 1] extrapolates.
    /// </summary>
    public static float LerpNonBounds(float from, float to, float t)
    {
        return from + (to - from) * t;
    }

    /// <summary>
    /// Drops z.
    /// </summary>
    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    /// <summary>
    /// Z is 0.
    /// </summary>
    public static Vector3 ToVector3(this Vector2 v)
    {
        return new Vector3(v.x, v.y, 0f);
    }

    public static Vector3[] ToVector3(this Vector2[] vectors)
    {
        Vector3[] result = new Vector3[vectors.Length];
        for (int i = 0; i < vectors.Length; i++)
        {
            result[i] = vectors[i].ToVector3();
        }
        return result;
    }

    #endregion Public methods
}
