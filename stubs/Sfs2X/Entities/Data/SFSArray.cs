// Stand-in for Sfs2X.Entities.Data.SFSArray of the SmartFox 2X client: a typed list carried inside an
// SFSObject (friend lists, id lists); foreach yields the stored values. A getter for an index out of
// range throws, as a list does.
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public class SFSArray : ISFSArray
	{
		private readonly List<object> data = new List<object>();

		public static SFSArray NewInstance()
		{
			return new SFSArray();
		}

		internal void AddValue(object val)
		{
			data.Add(val);
		}

		private T GetValue<T>(int index)
		{
			object val = data[index];
			return val == null ? default(T) : ValueConverter.To<T>(val);
		}

		public int Size()
		{
			return data.Count;
		}

		public bool IsNull(int index)
		{
			return data[index] == null;
		}

		public object GetElementAt(int index)
		{
			return data[index];
		}

		public IEnumerator GetEnumerator()
		{
			return data.GetEnumerator();
		}

		#region Getters
		public bool GetBool(int index) { return GetValue<bool>(index); }
		public byte GetByte(int index) { return GetValue<byte>(index); }
		public short GetShort(int index) { return GetValue<short>(index); }
		public int GetInt(int index) { return GetValue<int>(index); }
		public long GetLong(int index) { return GetValue<long>(index); }
		public float GetFloat(int index) { return GetValue<float>(index); }
		public double GetDouble(int index) { return GetValue<double>(index); }
		public string GetUtfString(int index) { return GetValue<string>(index); }
		public ByteArray GetByteArray(int index) { return GetValue<ByteArray>(index); }
		public string[] GetUtfStringArray(int index) { return GetValue<string[]>(index); }
		public SFSObject GetSFSObject(int index) { return GetValue<SFSObject>(index); }
		public SFSArray GetSFSArray(int index) { return GetValue<SFSArray>(index); }

		ISFSObject ISFSArray.GetSFSObject(int index) { return GetSFSObject(index); }
		ISFSArray ISFSArray.GetSFSArray(int index) { return GetSFSArray(index); }
		#endregion

		#region Adders
		public void AddNull() { AddValue(null); }
		public void AddBool(bool val) { AddValue(val); }
		public void AddByte(byte val) { AddValue(val); }
		public void AddShort(short val) { AddValue(val); }
		public void AddInt(int val) { AddValue(val); }
		public void AddLong(long val) { AddValue(val); }
		public void AddFloat(float val) { AddValue(val); }
		public void AddDouble(double val) { AddValue(val); }
		public void AddUtfString(string val) { AddValue(val); }
		public void AddByteArray(ByteArray val) { AddValue(val); }
		public void AddUtfStringArray(string[] val) { AddValue(val); }
		public void AddSFSObject(ISFSObject val) { AddValue(val); }
		public void AddSFSArray(ISFSArray val) { AddValue(val); }
		#endregion

		public override string ToString()
		{
			return DataSerializer.Dump(this);
		}
	}
}
