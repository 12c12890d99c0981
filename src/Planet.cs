/*
 * Wraps the planet: its radius lives in the sphere collider, and resizing scales the child sprite
 * by the same ratio, e.g. going from 5 to 8.7 multiplies the scale by 1.74. Velocities convert by
 * v = r·ω.
 */
using UnityEngine;

public class Planet : MonoBehaviour
{
    private GameObject planet;
    private SphereCollider collider;

    public float Radius
    {
        get { return collider.radius; }
    }

	public void Awake()
    {
        planet = transform.FindChild("PlanetSprite").gameObject;
        collider = base.collider as SphereCollider;
	}

    public void SetRadiusImmediately(float newRadius)
    {
        float scale = newRadius / Radius;
        planet.transform.localScale *= scale;
        planet.transform.localPosition = new Vector3(0.0f, -0.05f, 0.0f);
        collider.radius = newRadius;
    }

    public float GetLinearVelocity(float angularVelocity)
    {
        return Radius * angularVelocity;
    }

    public float GetAngularVelocity(float linearVelocity)
    {
        return linearVelocity / Radius;
    }
}
