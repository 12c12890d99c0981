// Stand-in for Sfs2X.Entities.Data.SFSObject of the SmartFox 2X client: typed values by key, nested
// objects and arrays, and a byte form (ToBinary / NewFromBinaryData) that round-trips every type the
// game puts. A getter for a missing key gives the type's default (null, 0, false); a value put as
// another number type is converted.
using System;
using System.Collections.Generic;
using System.Globalization;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public class SFSObject : ISFSObject
	{
		private readonly Dictionary<string, object> data = new Dictionary<string, object>();

		/// <summary>
		/// Reads an object written by ToBinary. Throws InvalidDataException on bytes that are not one.
		/// </summary>
		public static SFSObject NewFromBinaryData(ByteArray ba)
		{
			if (ba == null)
			{
				throw new ArgumentNullException("ba");
			}
			return DataSerializer.ReadObject(ba.Bytes);
		}

		public ByteArray ToBinary()
		{
			return new ByteArray(DataSerializer.WriteObject(this));
		}

		/// <summary>
		/// What the other end of a connection gets: a copy through the byte form (an empty object
		/// for null), so neither end shares objects with the other.
		/// </summary>
		internal static SFSObject CopyOf(ISFSObject obj)
		{
			return obj == null ? new SFSObject() : NewFromBinaryData(obj.ToBinary());
		}

		internal IEnumerable<KeyValuePair<string, object>> Entries
		{
			get { return data; }
		}

		internal void PutValue(string key, object val)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			data[key] = val;
		}

		private T GetValue<T>(string key)
		{
			object val;
			if (key == null || !data.TryGetValue(key, out val) || val == null)
			{
				return default(T);
			}
			return ValueConverter.To<T>(val);
		}

		#region Keys
		public bool ContainsKey(string key)
		{
			return key != null && data.ContainsKey(key);
		}

		public void RemoveElement(string key)
		{
			if (key != null)
			{
				data.Remove(key);
			}
		}

		public string[] GetKeys()
		{
			return new List<string>(data.Keys).ToArray();
		}

		public int Size()
		{
			return data.Count;
		}
		#endregion

		#region Getters
		public bool GetBool(string key) { return GetValue<bool>(key); }
		public byte GetByte(string key) { return GetValue<byte>(key); }
		public short GetShort(string key) { return GetValue<short>(key); }
		public int GetInt(string key) { return GetValue<int>(key); }
		public long GetLong(string key) { return GetValue<long>(key); }
		public float GetFloat(string key) { return GetValue<float>(key); }
		public double GetDouble(string key) { return GetValue<double>(key); }
		public string GetUtfString(string key) { return GetValue<string>(key); }
		public ByteArray GetByteArray(string key) { return GetValue<ByteArray>(key); }
		public string[] GetUtfStringArray(string key) { return GetValue<string[]>(key); }
		public SFSObject GetSFSObject(string key) { return GetValue<SFSObject>(key); }
		public SFSArray GetSFSArray(string key) { return GetValue<SFSArray>(key); }

		ISFSObject ISFSObject.GetSFSObject(string key) { return GetSFSObject(key); }
		#endregion

		#region Setters
		public void PutBool(string key, bool val) { PutValue(key, val); }
		public void PutByte(string key, byte val) { PutValue(key, val); }
		public void PutShort(string key, short val) { PutValue(key, val); }
		public void PutInt(string key, int val) { PutValue(key, val); }
		public void PutLong(string key, long val) { PutValue(key, val); }
		public void PutFloat(string key, float val) { PutValue(key, val); }
		public void PutDouble(string key, double val) { PutValue(key, val); }
		public void PutUtfString(string key, string val) { PutValue(key, val); }
		public void PutByteArray(string key, ByteArray val) { PutValue(key, val); }
		public void PutUtfStringArray(string key, string[] val) { PutValue(key, val); }
		public void PutSFSObject(string key, ISFSObject val) { PutValue(key, val); }
		public void PutSFSArray(string key, ISFSArray val) { PutValue(key, val); }
		#endregion

		public override string ToString()
		{
			return DataSerializer.Dump(this);
		}
	}

	/// <summary>
	/// Reads a stored value as the type a getter asks for; numbers stored as another number type
	/// are converted (an int put as a byte reads back as an int).
	/// </summary>
	internal static class ValueConverter
	{
		public static T To<T>(object val)
		{
			if (val is T)
			{
				return (T)val;
			}
			if (val is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)) && !(val is string) && typeof(T) != typeof(string))
			{
				return (T)Convert.ChangeType(val, typeof(T), CultureInfo.InvariantCulture);
			}
			throw new InvalidCastException("Value of type " + val.GetType().Name + " read as " + typeof(T).Name);
		}
	}
}
