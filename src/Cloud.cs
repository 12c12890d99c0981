/*
 * Concrete environment object for clouds; all movement comes from EnvironmentObject.
 */
using UnityEngine;

public class Cloud : EnvironmentObject 
{
    public Cloud()
    {
    }
}
