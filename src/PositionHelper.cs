using UnityEngine;

/// <summary>
/// Lays screen elements out against each other and against the orthographic cameras. An anchor is
/// a point of an object's bounds given as fractions of its size, from the minimum corner: (0, 0)
/// is the left bottom, (1, 1) the right top, and values outside [0, 1] lie outside the bounds. An
/// object's bounds are its renderer's; a camera's are what it sees (2 * orthographicSize high,
/// times the aspect wide, no depth, centred on the camera). Only the axes given are changed.
/// </summary>
public static class PositionHelper
{
    #region Anchors

    public static readonly Vector3 Center = new Vector3(0.5f, 0.5f, 0.5f);
    public static readonly Vector3 Top = new Vector3(0.5f, 1f, 0.5f);
    public static readonly Vector3 Bottom = new Vector3(0.5f, 0f, 0.5f);
    public static readonly Vector3 Left = new Vector3(0f, 0.5f, 0.5f);
    public static readonly Vector3 Right = new Vector3(1f, 0.5f, 0.5f);
    public static readonly Vector3 LeftTop = new Vector3(0f, 1f, 0.5f);
    public static readonly Vector3 LeftBottom = new Vector3(0f, 0f, 0.5f);
    public static readonly Vector3 RightTop = new Vector3(1f, 1f, 0.5f);
    public static readonly Vector3 RightBottom = new Vector3(1f, 0f, 0.5f);

    #endregion Anchors

    #region Sizes and positions

    /// <summary>
    /// The size of the object's bounds in world units.
    /// </summary>
    public static Vector3 GetSize(GameObject obj)
    {
        Vector3 min, size;
        GetBounds(obj, out min, out size);
        return size;
    }

    /// <summary>
    /// The size of the world the camera shows; z is 0.
    /// </summary>
    public static Vector3 GetSize(this Camera camera)
    {
        Vector3 min, size;
        GetBounds(camera, out min, out size);
        return size;
    }

    /// <summary>
    /// The world point at the anchor of the object's bounds.
    /// </summary>
    public static Vector3 GetPosition(GameObject obj, Vector3 anchor)
    {
        Vector3 min, size;
        GetBounds(obj, out min, out size);
        return AtAnchor(min, size, anchor);
    }

    /// <summary>
    /// The world point at the anchor of the camera's view; z is the camera's.
    /// </summary>
    public static Vector3 GetPosition(Camera camera, Vector3 anchor)
    {
        Vector3 min, size;
        GetBounds(camera, out min, out size);
        return AtAnchor(min, size, anchor);
    }

    /// <summary>
    /// The anchor of a world point in the camera's view: (0, 0) at the left bottom of the screen,
    /// (1, 1) at the right top. An axis without size gives 0.
    /// </summary>
    public static Vector3 GetRelativePosition(Camera camera, Vector3 worldPosition)
    {
        Vector3 min, size;
        GetBounds(camera, out min, out size);
        return ToAnchor(min, size, worldPosition);
    }

    /// <summary>
    /// The anchor of a world point in the object's bounds.
    /// </summary>
    public static Vector3 GetRelativePosition(GameObject obj, Vector3 worldPosition)
    {
        Vector3 min, size;
        GetBounds(obj, out min, out size);
        return ToAnchor(min, size, worldPosition);
    }

    #endregion Sizes and positions

    #region Placing

    /// <summary>
    /// The move that brings the element's anchor onto the target's anchor, on the given axes
    /// (0 on the others).
    /// </summary>
    public static Vector3 GetAdjustElement(GameObject element, Vector3 elementAnchor, GameObject target, Vector3 targetAnchor, params Axis[] axes)
    {
        return FilterVector(GetPosition(target, targetAnchor) - GetPosition(element, elementAnchor), 0f, axes);
    }

    public static Vector3 GetAdjustElement(GameObject element, Vector3 elementAnchor, Camera target, Vector3 targetAnchor, params Axis[] axes)
    {
        return FilterVector(GetPosition(target, targetAnchor) - GetPosition(element, elementAnchor), 0f, axes);
    }

    /// <summary>
    /// Moves the element so that its anchor lies on the target's anchor, on the given axes.
    /// </summary>
    public static void AdjustElement(GameObject element, Vector3 elementAnchor, GameObject target, Vector3 targetAnchor, params Axis[] axes)
    {
        Move(element, GetAdjustElement(element, elementAnchor, target, targetAnchor, axes), axes);
    }

    public static void AdjustElement(GameObject element, Vector3 elementAnchor, Camera target, Vector3 targetAnchor, params Axis[] axes)
    {
        Move(element, GetAdjustElement(element, elementAnchor, target, targetAnchor, axes), axes);
    }

    /// <summary>
    /// Moves the object by offset on the given axes.
    /// </summary>
    public static void Move(GameObject obj, Vector3 offset, params Axis[] axes)
    {
        obj.transform.position = obj.transform.position + FilterVector(offset, 0f, axes);
    }

    #endregion Placing

    #region Sizing

    /// <summary>
    /// The scale factors that would make the object's size on each given axis the fraction of the
    /// camera's size on that axis; 1 on the other axes.
    /// </summary>
    public static Vector3 GetAdjustSize(GameObject obj, Camera target, Vector3 fraction, params Axis[] axes)
    {
        return GetFactor(GetSize(obj), GetSize(target), fraction, axes);
    }

    /// <summary>
    /// Scales the object so its size on each given axis is the fraction of the target's size on
    /// that axis. Returns the factors used (1 on the other axes).
    /// </summary>
    public static Vector3 AdjustSize(GameObject obj, Camera target, Vector3 fraction, params Axis[] axes)
    {
        Vector3 factor = GetFactor(GetSize(obj), GetSize(target), fraction, axes);
        Resize(obj, factor, axes);
        return factor;
    }

    public static Vector3 AdjustSize(GameObject obj, GameObject target, Vector3 fraction, params Axis[] axes)
    {
        Vector3 factor = GetFactor(GetSize(obj), GetSize(target), fraction, axes);
        Resize(obj, factor, axes);
        return factor;
    }

    /// <summary>
    /// Scales the object by one factor on all the given axes, the one that makes its size on
    /// referenceAxis the fraction of the camera's size on that axis, so its shape is kept. Returns
    /// that factor on the given axes and 1 on the others, ready for Resize of other objects.
    /// </summary>
    public static Vector3 AdjustSizePerserveAspect(GameObject obj, Camera target, Axis referenceAxis, float fraction, params Axis[] axes)
    {
        return AdjustSizePerserveAspect(obj, GetSize(target), referenceAxis, fraction, axes);
    }

    public static Vector3 AdjustSizePerserveAspect(GameObject obj, GameObject target, Axis referenceAxis, float fraction, params Axis[] axes)
    {
        return AdjustSizePerserveAspect(obj, GetSize(target), referenceAxis, fraction, axes);
    }

    /// <summary>
    /// Multiplies the object's local scale by factor on the given axes.
    /// </summary>
    public static void Resize(GameObject obj, Vector3 factor, params Axis[] axes)
    {
        Vector3 scale = obj.transform.localScale;
        foreach (Axis axis in axes)
        {
            Set(ref scale, axis, Get(scale, axis) * Get(factor, axis));
        }
        obj.transform.localScale = scale;
    }

    /// <summary>
    /// The vector with its components on the given axes kept and the others set to fill.
    /// </summary>
    public static Vector3 FilterVector(Vector3 vector, float fill, params Axis[] axes)
    {
        Vector3 result = new Vector3(fill, fill, fill);
        foreach (Axis axis in axes)
        {
            Set(ref result, axis, Get(vector, axis));
        }
        return result;
    }

    #endregion Sizing

    #region Private methods

    private static Vector3 AdjustSizePerserveAspect(GameObject obj, Vector3 targetSize, Axis referenceAxis, float fraction, Axis[] axes)
    {
        float size = Get(GetSize(obj), referenceAxis);
        float factor = size != 0f ? fraction * Get(targetSize, referenceAxis) / size : 1f;
        Vector3 factors = FilterVector(new Vector3(factor, factor, factor), 1f, axes);
        Resize(obj, factors, axes);
        return factors;
    }

    /// <summary>
    /// An axis on which the object has no size keeps factor 1.
    /// </summary>
    private static Vector3 GetFactor(Vector3 size, Vector3 targetSize, Vector3 fraction, Axis[] axes)
    {
        Vector3 factor = new Vector3(1f, 1f, 1f);
        foreach (Axis axis in axes)
        {
            if (Get(size, axis) != 0f)
            {
                Set(ref factor, axis, Get(fraction, axis) * Get(targetSize, axis) / Get(size, axis));
            }
        }
        return factor;
    }

    private static float Get(Vector3 vector, Axis axis)
    {
        switch (axis)
        {
            case Axis.X:
                return vector.x;
            case Axis.Y:
                return vector.y;
            default:
                return vector.z;
        }
    }

    private static void Set(ref Vector3 vector, Axis axis, float value)
    {
        switch (axis)
        {
            case Axis.X:
                vector.x = value;
                break;
            case Axis.Y:
                vector.y = value;
                break;
            default:
                vector.z = value;
                break;
        }
    }

    private static Vector3 AtAnchor(Vector3 min, Vector3 size, Vector3 anchor)
    {
        return new Vector3(min.x + size.x * anchor.x, min.y + size.y * anchor.y, min.z + size.z * anchor.z);
    }

    private static Vector3 ToAnchor(Vector3 min, Vector3 size, Vector3 point)
    {
        return new Vector3(
            size.x != 0f ? (point.x - min.x) / size.x : 0f,
            size.y != 0f ? (point.y - min.y) / size.y : 0f,
            size.z != 0f ? (point.z - min.z) / size.z : 0f);
    }

    private static void GetBounds(Camera camera, out Vector3 min, out Vector3 size)
    {
        float height = 2f * camera.orthographicSize;
        size = new Vector3(height * camera.aspect, height, 0f);
        Vector3 center = camera.transform.position;
        min = new Vector3(center.x - 0.5f * size.x, center.y - 0.5f * size.y, center.z);
    }

    /// <summary>
    /// The object's own renderer; for a camera's object, the camera's view; for an object without
    /// a renderer, the box around the renderers below it (active ones); with none at all, a point
    /// at the object's position.
    /// </summary>
    private static void GetBounds(GameObject obj, out Vector3 min, out Vector3 size)
    {
        Renderer renderer = obj.GetComponent<Renderer>();
        if (renderer != null)
        {
            Bounds bounds = renderer.bounds;
            min = bounds.min;
            size = bounds.size;
            return;
        }

        Camera camera = obj.GetComponent<Camera>();
        if (camera != null)
        {
            GetBounds(camera, out min, out size);
            return;
        }

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>(false);
        if (renderers.Length == 0)
        {
            min = obj.transform.position;
            size = Vector3.zero;
            return;
        }

        Vector3 max = renderers[0].bounds.max;
        min = renderers[0].bounds.min;
        for (int i = 1; i < renderers.Length; i++)
        {
            Bounds bounds = renderers[i].bounds;
            min = new Vector3(Mathf.Min(min.x, bounds.min.x), Mathf.Min(min.y, bounds.min.y), Mathf.Min(min.z, bounds.min.z));
            max = new Vector3(Mathf.Max(max.x, bounds.max.x), Mathf.Max(max.y, bounds.max.y), Mathf.Max(max.z, bounds.max.z));
        }
        size = max - min;
    }

    #endregion Private methods
}
