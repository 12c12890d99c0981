using System.Collections.Generic;

/// <summary>
/// A read-only view of a dictionary. It wraps the dictionary rather than copying it, so entries
/// added to the dictionary later are seen through the view.
/// </summary>
public class ImmutableDictionary<K, V>
{
    #region Fields

    private readonly Dictionary<K, V> dictionary;

    #endregion Fields

    #region Constructors

    public ImmutableDictionary(Dictionary<K, V> dictionary)
    {
        this.dictionary = dictionary;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Throws KeyNotFoundException for a missing key, as the dictionary does.
    /// </summary>
    public V this[K key]
    {
        get { return dictionary[key]; }
    }

    #endregion Properties

    #region Public methods

    public bool ContainsKey(K key)
    {
        return dictionary.ContainsKey(key);
    }

    #endregion Public methods
}
