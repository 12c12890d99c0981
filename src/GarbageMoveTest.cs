using UnityEngine;

/// <summary>
/// An empty MonoBehaviour with no fields or methods of its own.
/// </summary>
public class GarbageMoveTest : MonoBehaviour
{
}
