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

    /// <summary>
    /// A menu's Elements dictionary is handed out as a read-only view.
    /// </summary>
    public static implicit operator ImmutableDictionary<K, V>(Dictionary<K, V> dictionary)
    {
        return dictionary == null ? null : new ImmutableDictionary<K, V>(dictionary);
    }

    #endregion Public methods
}
