using UnityEngine;

/// <summary>
/// Each physics step, maps the horizontal input to the track animation speed of the first
/// TrackAnimation in the scene.
/// </summary>
public class PlayerControl : MonoBehaviour
{
	private TrackAnimation trackAnimation;

	private void FixedUpdate()
	{
		if (trackAnimation == null)
		{
			trackAnimation = FindObjectOfType(typeof(TrackAnimation)) as TrackAnimation;	
		}
		
		float rotation = Input.GetAxis("Horizontal");
		// Whenever the device reports any sideways acceleration, tilt replaces the keyboard axis,
		// with the y axis negated.
		if (Input.acceleration.x != 0.0f)
		{
			rotation = -Input.acceleration.y;
		}
		
		// A dead zone of ±0.3: for example, 0.5 gives speed −0.1, −0.5 gives 0.1, and 0.2 gives 0.
		if (rotation > 0.3f)
		{
			trackAnimation.trackSpeed = -0.1f;
		}
		else if (rotation < -0.3f)
		{
			trackAnimation.trackSpeed = 0.1f;
		}
		else
		{
			trackAnimation.trackSpeed = 0f;
		}
		
	}
}
