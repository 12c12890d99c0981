using UnityEngine;

/// <summary>
/// A point of the game's 2-D plane written as a complex number. Around the planet it gives the
/// polar form: Absolute is the distance from the origin and Argument the angle in radians,
/// counterclockwise from the x axis, in [0, 2π) like CircleHelper.ToBaseAngle.
/// </summary>
public struct Complex
{
    #region Fields

    public float Real;

    public float Imaginary;

    #endregion Fields

    #region Constructors

    public Complex(float real, float imaginary)
    {
        Real = real;
        Imaginary = imaginary;
    }

    #endregion Constructors

    #region Properties

    public static Complex Zero
    {
        get { return new Complex(0f, 0f); }
    }

    /// <summary>
    /// The angle in radians, in [0, 2π), so it compares directly with a WorldObject's Position.
    /// </summary>
    public float Argument
    {
        get { return CircleHelper.ToBaseAngle(Mathf.Atan2(Imaginary, Real)); }
    }

    public float Absolute
    {
        get { return Mathf.Sqrt(Real * Real + Imaginary * Imaginary); }
    }

    #endregion Properties

    #region Public methods

    /// <summary>
    /// The point at distance r and angle (radians) from the origin.
    /// </summary>
    public static Complex FromPolar(float r, float angle)
    {
        return new Complex(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
    }

    public static Complex FromCartesian(Vector2 v)
    {
        return new Complex(v.x, v.y);
    }

    /// <summary>
    /// Z is dropped: the plane of the game is the xy plane.
    /// </summary>
    public static Complex FromCartesian(Vector3 v)
    {
        return new Complex(v.x, v.y);
    }

    public Vector2 ToVector2()
    {
        return new Vector2(Real, Imaginary);
    }

    /// <summary>
    /// Z is 0; callers keep their own depth.
    /// </summary>
    public Vector3 ToVector3()
    {
        return new Vector3(Real, Imaginary, 0f);
    }

    public override string ToString()
    {
        return "(" + Real + ", " + Imaginary + ")";
    }

    #endregion Public methods

    #region Operators

    public static Complex operator +(Complex a, Complex b)
    {
        return new Complex(a.Real + b.Real, a.Imaginary + b.Imaginary);
    }

    public static Complex operator -(Complex a, Complex b)
    {
        return new Complex(a.Real - b.Real, a.Imaginary - b.Imaginary);
    }

    public static Complex operator *(Complex a, float f)
    {
        return new Complex(a.Real * f, a.Imaginary * f);
    }

    public static Complex operator *(float f, Complex a)
    {
        return new Complex(a.Real * f, a.Imaginary * f);
    }

    public static Complex operator /(Complex a, float f)
    {
        return new Complex(a.Real / f, a.Imaginary / f);
    }

    #endregion Operators
}
