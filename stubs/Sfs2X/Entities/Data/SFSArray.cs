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

		public object GetElementAt(int index)
		{
			return data[index];
		}

		public IEnumerator GetEnumerator()
		{
			return data.GetEnumerator();
		}

		#region Getters
		public string GetUtfString(int index) { return GetValue<string>(index); }
		public string[] GetUtfStringArray(int index) { return GetValue<string[]>(index); }
		public SFSObject GetSFSObject(int index) { return GetValue<SFSObject>(index); }
		public SFSArray GetSFSArray(int index) { return GetValue<SFSArray>(index); }

		ISFSObject ISFSArray.GetSFSObject(int index) { return GetSFSObject(index); }
		ISFSArray ISFSArray.GetSFSArray(int index) { return GetSFSArray(index); }
		#endregion

		#region Adders
		public void AddUtfString(string val) { AddValue(val); }
		public void AddUtfStringArray(string[] val) { AddValue(val); }
		public void AddSFSObject(ISFSObject val) { AddValue(val); }
		#endregion

		public override string ToString()
		{
			return DataSerializer.Dump(this);
		}
	}
}
