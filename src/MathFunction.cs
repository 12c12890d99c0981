/// <summary>
/// A real function of one variable, for animations that are driven by a formula.
/// </summary>
public abstract class MathFunction
{
    public abstract float GetValue(float x);
}
