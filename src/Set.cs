using System.Collections.Generic;

/// <summary>
/// An unordered set of distinct values.
/// </summary>
public class Set<T>
{
    #region Fields

    private readonly HashSet<T> items = new HashSet<T>();

    #endregion Fields

    #region Public methods

    /// <summary>
    /// Adding a value already in the set changes nothing.
    /// </summary>
    public void Add(T item)
    {
        items.Add(item);
    }

    public bool Contains(T item)
    {
        return items.Contains(item);
    }

    #endregion Public methods
}
