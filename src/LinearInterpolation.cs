/// <summary>
/// The straight line through (x0, y0) and (x1, y1). It is not clamped: outside [x0, x1] it goes on
/// along the same line. With x0 equal to x1 it gives y0.
/// </summary>
public class LinearInterpolation : MathFunction
{
    #region Fields

    private readonly float x0;
    private readonly float y0;
    private readonly float x1;
    private readonly float y1;

    #endregion Fields

    #region Constructors

    public LinearInterpolation(float x0, float y0, float x1, float y1)
    {
        this.x0 = x0;
        this.y0 = y0;
        this.x1 = x1;
        this.y1 = y1;
    }

    #endregion Constructors

    #region Public methods

    public override float GetValue(float x)
    {
        if (x1 == x0)
        {
            return y0;
        }
        return y0 + (y1 - y0) * (x - x0) / (x1 - x0);
    }

    #endregion Public methods
}
