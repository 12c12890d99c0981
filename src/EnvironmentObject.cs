/*
 * Base for backdrop objects that ride a circle around the planet, placed by an angle (Position)
 * and a Height above the planet radius. Move advances the angle by Speed each frame and re-places
 * the object through MoveToPositionImmediately, which keeps its original z depth.
 */
using UnityEngine;

public abstract class EnvironmentObject : MonoBehaviour
{
    public float Height;
    public float Position;
    public float Speed;

    protected EnvironmentObject()
    {
    }

    public virtual void GetEnvironmentObject()
    {

    }

    public virtual void MoveToPositionImmediately(float position, float height)
    {
        // The z depth is saved first and restored last, because the position computed from the
        // planet center would overwrite it.
        float inizialZ = transform.position.z;

        Position = CircleHelper.ToBaseAngle(position);
        Height = height;
        Complex offset = Complex.FromPolar(Map.Instance.Planet.Radius + Height, position);

        // Points the object's up axis away from the planet center, then keeps only the z rotation
        // so it stays flat in the 2D plane.
        transform.up = offset.ToVector3().normalized;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, transform.rotation.eulerAngles.z));
        transform.position = (Complex.FromCartesian(Map.Instance.Planet.transform.position) + offset).ToVector3();


        transform.position = new Vector3(transform.position.x, transform.position.y, inizialZ);
    }

    public virtual void Move()
    {
        // Example: speed 1 at 60 fps (deltaTime about 0.0167) adds about 0.0005 to the angle per
        // frame, 0.03 per second.
        float move = 30f * Speed * 0.001f * Time.deltaTime;
        MoveToPositionImmediately(Position + move, Height);
    }
}
