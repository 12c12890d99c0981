/*
 * A package-based data provider that adds nothing to PackageDataProvider.
 */
using UnityEngine;


public class OfflineDataProvider : PackageDataProvider
{
    public OfflineDataProvider()
    {

    }
}
