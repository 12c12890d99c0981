using System.Collections.Generic;

/// <summary>
/// A piecewise function: each interval [from, to] has its own function. The first interval added
/// that contains x gives the value, so a shared end point belongs to the earlier one. Outside every
/// interval the nearest interval's function is used.
/// </summary>
public class IntervalCompositedFunction : MathFunction
{
    #region Types

    private class Interval
    {
        public float From;
        public float To;
        public MathFunction Function;
    }

    #endregion Types

    #region Fields

    private readonly List<Interval> intervals = new List<Interval>();

    #endregion Fields

    #region Public methods

    public void AddInterval(float from, float to, MathFunction function)
    {
        intervals.Add(new Interval { From = from, To = to, Function = function });
    }

    /// <summary>
    /// Without any interval the value is 0.
    /// </summary>
    public override float GetValue(float x)
    {
        Interval nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (Interval interval in intervals)
        {
            if (x >= interval.From && x <= interval.To)
            {
                return interval.Function.GetValue(x);
            }

            float distance = x < interval.From ? interval.From - x : x - interval.To;
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = interval;
            }
        }

        return nearest == null ? 0f : nearest.Function.GetValue(x);
    }

    #endregion Public methods
}
