/*
 * Exposes a byte array stored under a given key in an SFSObject as indexed bits, creating an empty
 * array when the key is absent. Each write copies all bits back into a new byte array and rebuilds
 * the BitArray, so reads reflect the stored data.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Util;

public class ToggleServerValues
{
	private string hashKey;

	protected SFSObject data;
	protected BitArray bitData;

	public ToggleServerValues(SFSObject data, string hashKey)
	{
		this.data = data;
		this.hashKey = hashKey;

		if(!data.ContainsKey(hashKey))
			CreateNew();

		InternalRenewBitData();
	}

	public bool this[int index]
	{
		get
		{
			// The BitArray holds eight bits per stored byte; an index past that throws, and an
			// empty array has no bits.
			return bitData[index];
		}

		set
		{
			bitData[index] = value;
			CopyBitDataToPlayerData();
			InternalRenewBitData();
		}
	}

	protected virtual void CreateNew()
	{
		data.PutByteArray(hashKey, new Sfs2X.Util.ByteArray());
		InternalRenewBitData();
	}

	protected void InternalRenewBitData()
	{
		bitData = new BitArray(data.GetByteArray(hashKey).Bytes);
	}

	protected void CopyBitDataToPlayerData()
	{
		byte[] tab = new byte[(int)Math.Ceiling(bitData.Count / 8.0f)];
		bitData.CopyTo(tab, 0);		

		data.PutByteArray(hashKey, new ByteArray(tab));
	}
}
