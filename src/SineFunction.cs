/*
 * Evaluates a fixed sine curve: the constructor stores its three parameters once and GetValue
 * reads them for each x.
 */
using UnityEngine;

/// <summary>
/// amplitude * sin(omega * x + phase); omega and phase in radians.
/// </summary>
public class SineFunction : MathFunction
{
    #region Fields

    private readonly float amplitude;
    private readonly float omega;
    private readonly float phase;

    #endregion Fields

    #region Constructors

    public SineFunction(float amplitude, float omega, float phase)
    {
        this.amplitude = amplitude;
        this.omega = omega;
        this.phase = phase;
    }

    #endregion Constructors

    #region Public methods

    public override float GetValue(float x)
    {
        // Example: amplitude 2, omega 0.5, phase 0 and x = π give 2 * sin(π/2) = 2; results stay
        // within ±|amplitude|.
        return amplitude * Mathf.Sin(omega * x + phase);
    }

    #endregion Public methods
}
