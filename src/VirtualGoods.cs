using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

/// <summary>
/// Same bit-set storage as ToggleServerValues, fixed to key "b" in the friend's profile.
/// </summary>
public class VirtualGoods
{
	private const string HashKey = "b";

	protected SFSAPIFriend data;
	protected BitArray bitData;

	public VirtualGoods(SFSAPIFriend data)
	{
		this.data = data;

		if(!data.PlayerInfo.ContainsKey(HashKey))
			CreateNewVirtualGoods();

		InternalRenewBitData();
	}

	public bool this[int index]
	{
		get
		{
			// An index beyond eight times the stored byte count reads as unset.
			if(index >= bitData.Length)
				return false;
			return bitData[index];
		}

		set
		{
			// Saves back and rebuilds after every single change. The array length grows to fit
			// the index here.
			if(index >= bitData.Length)
				bitData.Length = index + 1;
			bitData[index] = value;
			CopyBitDataToPlayerData();
			InternalRenewBitData();
		}
	}

	protected virtual void CreateNewVirtualGoods()
	{
		data.PlayerInfo.PutByteArray(HashKey, new Sfs2X.Util.ByteArray());
		InternalRenewBitData();
	}

	protected void InternalRenewBitData()
	{
		bitData = new BitArray(data.PlayerInfo.GetByteArray(HashKey).Bytes);
	}

	protected void CopyBitDataToPlayerData()
	{
		byte[] tab = new byte[(int)Math.Ceiling(bitData.Count / 8.0f)];
		bitData.CopyTo(tab, 0);		

		data.PlayerInfo.PutByteArray(HashKey, new Sfs2X.Util.ByteArray(tab));
	}
}
