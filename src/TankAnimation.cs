/*
 * Tank animation base that adds an empty, overridable cancel hook to ITransform.
 */
using UnityEngine;

public abstract class TankAnimation : ITransform {

    public virtual void HandleCancel()
    {

    }
}
