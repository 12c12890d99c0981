using System.Collections.Generic;

/// <summary>
/// Dictionary helpers, called as extension methods.
/// </summary>
public static class DictionaryExtender
{
    /// <summary>
    /// Adds the key with value, or replaces the value of a key already there.
    /// </summary>
    public static void SetValue<K, V>(this IDictionary<K, V> dictionary, K key, V value)
    {
        dictionary[key] = value;
    }
}
