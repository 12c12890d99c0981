using UnityEngine;

/// <summary>
/// Moon has no behaviour.
/// </summary>
public class Moon : MonoBehaviour 
{
    public Moon()
    {
    }

    // Use this for initialization
    void Start () 
    {
    }

    // Update is called once per frame
    void Update () 
    {
    }
}
