// Stand-in for Sfs2X.Entities.Data.ISFSObject of the SmartFox 2X client: the interface of the typed
// key/value object (SFSObject) in which the game and its server exchange all data.
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		bool ContainsKey(string key);

		byte GetByte(string key);
		string GetUtfString(string key);
		ISFSObject GetSFSObject(string key);
		ByteArray ToBinary();
	}
}
