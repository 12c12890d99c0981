using UnityEngine;

/// <summary>
/// The base life progress bar.
/// </summary>
public abstract class LifeProgressBar : MonoBehaviour
{
    /// <summary>
    /// Each subclass shows the given life value on its bar.
    /// </summary>
    public abstract void SetLife(float life);
}
