using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// The text form in which UserPlayerPrefs keeps arrays, since PlayerPrefs stores only strings.
/// A byte array is Base64. Any other array is its length, ':' and the elements separated by ',',
/// each element escaped ('\' before '\' and ','), so "2:a\,b,c" is { "a,b", "c" }.
/// Without a converter an element is written as text in invariant culture (numbers round-trip).
/// A null string element reads back as "". Decoding "" or null gives an empty array (a key never
/// set).
/// </summary>
public static class StringEncoder
{
    #region Constants

    private const char Separator = ',';
    private const char Escape = '\\';
    private const char LengthEnd = ':';

    #endregion Constants

    #region Public methods

    public static string EncodeByteArray(byte[] array)
    {
        return array == null ? string.Empty : Convert.ToBase64String(array);
    }

    /// <summary>
    /// Throws FormatException when data is not Base64.
    /// </summary>
    public static byte[] DecodeByteArray(string data)
    {
        return string.IsNullOrEmpty(data) ? new byte[0] : Convert.FromBase64String(data);
    }

    public static string EncodeArray<T>(T[] array)
    {
        return EncodeArray<T>(array, ElementToString<T>);
    }

    public static string EncodeArray<T>(T[] array, ConvertDelegate<T, string> converter)
    {
        if (array == null)
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();
        builder.Append(array.Length.ToString(CultureInfo.InvariantCulture)).Append(LengthEnd);
        for (int i = 0; i < array.Length; i++)
        {
            if (i > 0)
            {
                builder.Append(Separator);
            }

            string element = converter(array[i]) ?? string.Empty;
            foreach (char c in element)
            {
                if (c == Escape || c == Separator)
                {
                    builder.Append(Escape);
                }
                builder.Append(c);
            }
        }
        return builder.ToString();
    }

    public static T[] DecodeArray<T>(string data)
    {
        return DecodeArray<T>(data, ElementFromString<T>);
    }

    public static T[] DecodeArray<T>(string data, ConvertDelegate<string, T> converter)
    {
        if (string.IsNullOrEmpty(data))
        {
            return new T[0];
        }

        int lengthEnd = data.IndexOf(LengthEnd);
        int length = int.Parse(data.Substring(0, lengthEnd), CultureInfo.InvariantCulture);

        List<string> elements = new List<string>();
        if (length > 0)
        {
            StringBuilder element = new StringBuilder();
            for (int i = lengthEnd + 1; i < data.Length; i++)
            {
                char c = data[i];
                if (c == Escape && i + 1 < data.Length)
                {
                    element.Append(data[++i]);
                }
                else if (c == Separator)
                {
                    elements.Add(element.ToString());
                    element.Length = 0;
                }
                else
                {
                    element.Append(c);
                }
            }
            elements.Add(element.ToString());
        }

        T[] result = new T[length];
        for (int i = 0; i < length; i++)
        {
            result[i] = converter(elements[i]);
        }
        return result;
    }

    #endregion Public methods

    #region Private methods

    private static string ElementToString<T>(T element)
    {
        return Convert.ToString(element, CultureInfo.InvariantCulture);
    }

    private static T ElementFromString<T>(string text)
    {
        return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }

    #endregion Private methods
}
