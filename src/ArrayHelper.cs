using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Array building for the byte messages of moves and maps, and for the arrays of menu objects.
/// Nothing here changes its arguments except ReplaceElementsAtPosition; the others return new
/// arrays.
/// </summary>
public static class ArrayHelper
{
    #region Public methods

    /// <summary>
    /// The arrays one after another, in order. A null array counts as empty.
    /// </summary>
    public static T[] Merge<T>(this T[][] arrays)
    {
        int length = 0;
        foreach (T[] array in arrays)
        {
            if (array != null)
            {
                length += array.Length;
            }
        }

        T[] result = new T[length];
        int position = 0;
        foreach (T[] array in arrays)
        {
            if (array != null)
            {
                Array.Copy(array, 0, result, position, array.Length);
                position += array.Length;
            }
        }
        return result;
    }

    /// <summary>
    /// first followed by the other arrays, e.g. Merge(lengthBytes, dataBytes).
    /// </summary>
    public static T[] Merge<T>(T[] first, params T[][] others)
    {
        T[][] arrays = new T[others.Length + 1][];
        arrays[0] = first;
        Array.Copy(others, 0, arrays, 1, others.Length);
        return arrays.Merge();
    }

    /// <summary>
    /// Writes source over destination from position on, in place. Throws ArgumentException when
    /// destination is too short.
    /// </summary>
    public static void ReplaceElementsAtPosition<T>(T[] destination, int position, T[] source)
    {
        Array.Copy(source, 0, destination, position, source.Length);
    }

    /// <summary>
    /// Logs the bytes in hex, for debugging the move data.
    /// </summary>
    public static void PrintByteArray(byte[] bytes)
    {
        if (bytes == null)
        {
            Debug.Log("byte[] null");
            return;
        }

        StringBuilder builder = new StringBuilder("byte[" + bytes.Length + "]:");
        foreach (byte b in bytes)
        {
            builder.Append(' ').Append(b.ToString("X2"));
        }
        Debug.Log(builder.ToString());
    }

    /// <summary>
    /// A new array with item put right after index after; after = -1 puts it first.
    /// </summary>
    public static T[] Insert<T>(this T[] array, int after, T item)
    {
        return array.Insert(after, new T[] { item });
    }

    /// <summary>
    /// A new array with items put right after index after, in their order.
    /// </summary>
    public static T[] Insert<T>(this T[] array, int after, T[] items)
    {
        int position = after + 1;
        T[] result = new T[array.Length + items.Length];
        Array.Copy(array, 0, result, 0, position);
        Array.Copy(items, 0, result, position, items.Length);
        Array.Copy(array, position, result, position + items.Length, array.Length - position);
        return result;
    }

    /// <summary>
    /// A new array without the first element equal to item; the same elements when none is.
    /// </summary>
    public static T[] Remove<T>(this T[] array, T item)
    {
        int index = Array.IndexOf(array, item);
        if (index < 0)
        {
            return (T[])array.Clone();
        }

        T[] result = new T[array.Length - 1];
        Array.Copy(array, 0, result, 0, index);
        Array.Copy(array, index + 1, result, index, array.Length - index - 1);
        return result;
    }

    #endregion Public methods
}
