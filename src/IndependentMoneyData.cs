/*
 * Supplies the money pickup's type tag and prefab path, while reading, writing and spawning come
 * from IndependentObjectData.
 */
using UnityEngine;

[WorldObjectId(WorldObjectType.IndependentMoney)]
public class IndependentMoneyData : IndependentObjectData
{
    public IndependentMoneyData()
    {
        Type = WorldObjectType.IndependentMoney;
    }

    protected override GameObject GetOryginalObject()
    {
        return AssetQualityManager.Instance.Load<GameObject>("Prefabs/IndependentObjects/IndepenentMoney");
    }
}
