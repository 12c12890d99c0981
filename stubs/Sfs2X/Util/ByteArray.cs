// Stand-in for Sfs2X.Util.ByteArray of the SmartFox 2X client: a byte buffer carried as one value
// of an SFSObject (the game keeps moves, maps and statistics in them) and the binary form of a
// whole SFSObject (SFSObject.ToBinary / NewFromBinaryData).
using System;

namespace Sfs2X.Util
{
	public class ByteArray
	{
		private byte[] bytes;

		public ByteArray()
		{
			bytes = new byte[0];
		}

		public ByteArray(byte[] buf)
		{
			bytes = buf ?? new byte[0];
		}

		public byte[] Bytes
		{
			get { return bytes; }
			set { bytes = value ?? new byte[0]; }
		}

		public int Length
		{
			get { return bytes.Length; }
		}
	}
}
