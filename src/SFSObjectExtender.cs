using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Sfs2X.Entities.Data;
using Sfs2X.Util;

/// <summary>
/// Reads and writes single values inside a byte array of an SFSObject, such as the statistics
/// record (Exp at byte 0, shots at byte 4). Values are in the machine's byte order, as
/// BitConverter writes them.
/// </summary>
public static class SFSObjectExtender
{
    #region Public methods

    /// <summary>
    /// The value at offset. Bytes past the end of the array, or a missing key, read as zeros.
    /// </summary>
    public static T GetByteArrayPart<T>(this SFSObject data, string key, int offset) where T : unmanaged
    {
        int size = Unsafe.SizeOf<T>();
        byte[] value = new byte[size];
        if (data.ContainsKey(key))
        {
            byte[] bytes = data.GetByteArray(key).Bytes;
            int available = Math.Min(size, bytes.Length - offset);
            if (available > 0)
            {
                Array.Copy(bytes, offset, value, 0, available);
            }
        }
        return MemoryMarshal.Read<T>(value);
    }

    /// <summary>
    /// Writes the value at offset. A missing key gets a new array, and a short array is grown with
    /// zeros to hold the value; the other bytes are kept.
    /// </summary>
    public static void SetByteArrayPart<T>(this SFSObject data, string key, int offset, T value) where T : unmanaged
    {
        int size = Unsafe.SizeOf<T>();
        byte[] bytes = data.ContainsKey(key) ? data.GetByteArray(key).Bytes : new byte[0];
        if (bytes.Length < offset + size)
        {
            byte[] grown = new byte[offset + size];
            Array.Copy(bytes, grown, bytes.Length);
            bytes = grown;
        }

        MemoryMarshal.Write(new Span<byte>(bytes, offset, size), in value);
        data.PutByteArray(key, new ByteArray(bytes));
    }

    #endregion Public methods
}
