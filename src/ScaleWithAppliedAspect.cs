using UnityEngine;

/// <summary>
/// Menu windows are sized as a fraction of the screen width, tuned on a portrait phone screen of
/// aspect 2:3. On a wider screen the same fraction would make them too tall, so the fraction is
/// scaled down by how much wider the screen is; on a narrower one it stays.
/// </summary>
public static class ScaleWithAppliedAspect
{
    #region Constants

    /// <summary>
    /// Width over height of the screen the menu fractions were made for.
    /// </summary>
    private const float ReferenceAspect = 2f / 3f;

    #endregion Constants

    #region Public methods

    /// <summary>
    /// baseScale for a screen as wide as the reference or narrower, and baseScale times
    /// ReferenceAspect / aspect for a wider one; e.g. 0.92 on a 3:4 screen gives about 0.82.
    /// </summary>
    public static float GetScaleWithAppliedAspect(Camera camera, float baseScale)
    {
        float aspect = camera.aspect;
        if (aspect <= ReferenceAspect)
        {
            return baseScale;
        }
        return baseScale * ReferenceAspect / aspect;
    }

    #endregion Public methods
}
