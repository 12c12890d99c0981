// Stand-in for Sfs2X.Entities.Data.ISFSArray of the SmartFox 2X client: the interface of the typed
// list (SFSArray) that SFSObjects carry; enumerating it yields the stored values.
using System.Collections;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public interface ISFSArray : IEnumerable
	{
		int Size();
		bool IsNull(int index);
		object GetElementAt(int index);

		bool GetBool(int index);
		byte GetByte(int index);
		short GetShort(int index);
		int GetInt(int index);
		long GetLong(int index);
		float GetFloat(int index);
		double GetDouble(int index);
		string GetUtfString(int index);
		ByteArray GetByteArray(int index);
		string[] GetUtfStringArray(int index);
		ISFSObject GetSFSObject(int index);
		ISFSArray GetSFSArray(int index);

		void AddNull();
		void AddBool(bool val);
		void AddByte(byte val);
		void AddShort(short val);
		void AddInt(int val);
		void AddLong(long val);
		void AddFloat(float val);
		void AddDouble(double val);
		void AddUtfString(string val);
		void AddByteArray(ByteArray val);
		void AddUtfStringArray(string[] val);
		void AddSFSObject(ISFSObject val);
		void AddSFSArray(ISFSArray val);
	}
}
