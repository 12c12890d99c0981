/*
 * An abstract DataProvider layer with no members of its own.
 */
using UnityEngine;


abstract public class PackageDataProvider : DataProvider
{
    protected PackageDataProvider()
    { }
}
