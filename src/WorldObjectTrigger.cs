/*
 * Relays Unity trigger events from a child collider to the nearest WorldObject at or above it,
 * mapping enter, exit and stay to OnTriggerStart, OnTriggerStop and OnTriggerStill. Each call
 * passes this trigger's own collider, the other collider and whether the other belongs to the same
 * WorldObject.
 */
using UnityEngine;

public class WorldObjectTrigger : MonoBehaviour
{
    private WorldObject wObject;

    public void Awake()
    {
        // Walks from this transform up through its parents and stops at the first WorldObject
        // found.
        for (Transform t = transform; t != null && wObject == null; t = t.parent)
        {
            wObject = t.GetComponent<WorldObject>();
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        WorldObject otherObject = other.gameObject.GetComponentInAncestor<WorldObject>();
        var isSelfCollision = otherObject == wObject;
        wObject.OnTriggerStart(collider, other, isSelfCollision);
    }

    public void OnTriggerExit(Collider other)
    {
        WorldObject otherObject = other.gameObject.GetComponentInAncestor<WorldObject>();
        var isSelfCollision = otherObject == wObject;
        wObject.OnTriggerStop(collider, other, isSelfCollision);
    }

    public void OnTriggerStay(Collider other)
    {
        WorldObject otherObject = other.gameObject.GetComponentInAncestor<WorldObject>();
        var isSelfCollision = otherObject == wObject;
        wObject.OnTriggerStill(collider, other, isSelfCollision);
    }
}
