/*
 * Wraps the byte array under key "s" in a player's SFSObject, creating an empty one when it is
 * missing, and exposes experience as the int at offset 0.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Stats
{
	public class Statistics
	{
		protected SFSObject data;

		public static string HashKey = "s";

		public Statistics(SFSObject data)
		{
			this.data = data;
			
			if(!data.ContainsKey(HashKey))
				CreateNewStatistics();
		}

		public virtual int Exp
		{
			get
			{
				return data.GetByteArrayPart<int>(HashKey, 0);
			}
			
			set
			{
				data.SetByteArrayPart<int>(HashKey, 0, value);
			}
		}

		public virtual void CreateNewStatistics()
		{
			data.PutByteArray(HashKey, new ByteArray());
		}
	}
}
