/*
 * Rolls a seed along the planet surface from one polar angle to another, spinning it in the
 * direction of travel. DoActivate must run first to bind the object and reset the clock.
 * DoTransform then advances the position on each call and reports when the roll is complete.
 */
using UnityEngine;

public class SeedRollAnimation : ITransform
{
	private SeedShotBullet seedBullet;
	
	private GameObject seed;
	
    const float timeScale = 15f;
	
	private float time;
    private float animationLength;

    private float startPosition;
    private float stopPosition;
    private float offset;
	
	private int steps = 1;

	public SeedRollAnimation(float startPosition, float stopPosition)
	{
        this.startPosition = startPosition;
        this.stopPosition = stopPosition;
		this.offset = stopPosition - startPosition;
		
		// Duration scales with angular distance: an offset of 0.1 rad takes 1.5 s, and an offset
		// of −0.1 rad takes the same time in the other direction.
		this.animationLength = Mathf.Abs(offset * timeScale);
	}
	
	protected override void DoActivate(GameObject obj)
	{
		seed = obj;
		seedBullet = seed.GetComponent<SeedShotBullet>();
		time = 0f; 
	}
	
	protected override bool DoTransform(GameObject obj, float dt)
	{
        time += dt;

        // The spin is applied per call rather than scaled by dt, and its sign follows the sign of
        // offset.
        if (offset > 0)
        {
            seed.transform.RotateAround(Vector3.back, Balance.CurrentBalance.BulletSwirlSpeed);
        }
        else
        {
            seed.transform.RotateAround(Vector3.back, -Balance.CurrentBalance.BulletSwirlSpeed);
        }

        float t = time / this.animationLength;

        seed.transform.position = GetWorldPositionFromPlanetPosition(startPosition + offset * t);

		if(time > animationLength)
		{
			return true;
		}
		return false; 
	}
	
	private Vector3 GetWorldPositionFromPlanetPosition(float position)
	{
		// Places the seed 0.15 beyond the planet's radius around the planet's center, at a fixed z
		// of 0.005.
		Complex radiusVector = Complex.FromPolar(Map.Instance.Planet.Radius + 0.15f, position);
		Complex center = Complex.FromCartesian(Map.Instance.Planet.transform.position);
		
		Complex final = center + radiusVector;
		
		return new Vector3(final.ToVector3().x, final.ToVector3().y, 0.005f);
	}
}
