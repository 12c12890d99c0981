// Stand-in for Sfs2X.Entities.Data.ISFSArray of the SmartFox 2X client: the interface of the typed
// list (SFSArray) that SFSObjects carry; enumerating it yields the stored values.
using System.Collections;

namespace Sfs2X.Entities.Data
{
	public interface ISFSArray : IEnumerable
	{
		string[] GetUtfStringArray(int index);
		ISFSObject GetSFSObject(int index);
		ISFSArray GetSFSArray(int index);
	}
}
