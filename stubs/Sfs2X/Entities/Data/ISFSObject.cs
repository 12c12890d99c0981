// Stand-in for Sfs2X.Entities.Data.ISFSObject of the SmartFox 2X client: the interface of the typed
// key/value object (SFSObject) in which the game and its server exchange all data.
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		void RemoveElement(string key);
		string[] GetKeys();
		int Size();
		bool IsNull(string key);

		bool GetBool(string key);
		byte GetByte(string key);
		short GetShort(string key);
		int GetInt(string key);
		long GetLong(string key);
		float GetFloat(string key);
		double GetDouble(string key);
		string GetUtfString(string key);
		ByteArray GetByteArray(string key);
		string[] GetUtfStringArray(string key);
		ISFSObject GetSFSObject(string key);
		ISFSArray GetSFSArray(string key);

		void PutNull(string key);
		void PutBool(string key, bool val);
		void PutByte(string key, byte val);
		void PutShort(string key, short val);
		void PutInt(string key, int val);
		void PutLong(string key, long val);
		void PutFloat(string key, float val);
		void PutDouble(string key, double val);
		void PutUtfString(string key, string val);
		void PutByteArray(string key, ByteArray val);
		void PutUtfStringArray(string key, string[] val);
		void PutSFSObject(string key, ISFSObject val);
		void PutSFSArray(string key, ISFSArray val);

		ByteArray ToBinary();
	}
}
