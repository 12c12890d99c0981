using UnityEngine;

/// <summary>
/// A rectangle of the game's plane that may be turned, e.g. what a rotated orthographic camera
/// sees. It is kept as its centre, its two unit axes and its half sizes along them.
/// </summary>
public class Rectangle2D
{
    #region Properties

    public Vector2 Center { get; private set; }

    /// <summary>
    /// The unit vector of the width (the camera's right).
    /// </summary>
    public Vector2 Right { get; private set; }

    /// <summary>
    /// The unit vector of the height (the camera's up).
    /// </summary>
    public Vector2 Up { get; private set; }

    public float HalfWidth { get; private set; }

    public float HalfHeight { get; private set; }

    #endregion Properties

    #region Public methods

    /// <summary>
    /// The part of the xy plane an orthographic camera shows: orthographicSize is half the height,
    /// the width follows from the aspect, and the axes turn with the camera.
    /// </summary>
    public static Rectangle2D FromOrtographicCamera(Camera camera)
    {
        Rectangle2D rectangle = new Rectangle2D();
        Transform transform = camera.transform;
        rectangle.Center = new Vector2(transform.position.x, transform.position.y);
        rectangle.Right = new Vector2(transform.right.x, transform.right.y).normalized;
        rectangle.Up = new Vector2(transform.up.x, transform.up.y).normalized;
        rectangle.HalfHeight = camera.orthographicSize;
        rectangle.HalfWidth = camera.orthographicSize * camera.aspect;
        return rectangle;
    }

    /// <summary>
    /// Points on the edge count as inside.
    /// </summary>
    public bool ContainsPoint(Vector2 point)
    {
        Vector2 d = point - Center;
        return Mathf.Abs(Vector2.Dot(d, Right)) <= HalfWidth && Mathf.Abs(Vector2.Dot(d, Up)) <= HalfHeight;
    }

    /// <summary>
    /// The corners in the order of the screen's: bottom left, bottom right, top right, top left.
    /// </summary>
    public Vector2[] ToCorners()
    {
        Vector2 w = HalfWidth * Right;
        Vector2 h = HalfHeight * Up;
        return new Vector2[]
        {
            Center - w - h,
            Center + w - h,
            Center + w + h,
            Center - w + h
        };
    }

    /// <summary>
    /// The unit axes: [0] along the width, [1] along the height.
    /// </summary>
    public Vector2[] ToDirVectors()
    {
        return new Vector2[] { Right, Up };
    }

    #endregion Public methods
}
