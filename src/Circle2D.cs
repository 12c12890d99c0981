using UnityEngine;

/// <summary>
/// A circle of the game's plane, e.g. the planet's outline.
/// </summary>
public class Circle2D
{
    #region Properties

    public Vector2 Center { get; private set; }

    public float Radius { get; private set; }

    #endregion Properties

    #region Public methods

    public static Circle2D FromCenterAndRadius(Vector2 center, float radius)
    {
        Circle2D circle = new Circle2D();
        circle.Center = center;
        circle.Radius = radius;
        return circle;
    }

    #endregion Public methods
}
