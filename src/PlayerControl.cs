using UnityEngine;

/// <summary>
/// Tilt input overrides the keyboard axis whenever the x acceleration is nonzero. A dead zone of
/// ±0.3 keeps the tracks still.
/// </summary>
public class PlayerControl : MonoBehaviour
{
	private TrackAnimation tr;

	private void FixedUpdate()
	{
		if (tr == null)
		{
			tr = FindObjectOfType(typeof(TrackAnimation)) as TrackAnimation;	
		}
		
		float rotation = Input.GetAxis("Horizontal");
		if (Input.acceleration.x != 0.0f)
		{
			rotation = -Input.acceleration.y;
		}
		
		if (rotation > 0.3f)
		{
			tr.trackSpeed = -0.1f;
		}
		else if (rotation < -0.3f)
		{
			tr.trackSpeed = 0.1f;
		}
		else
		{
			tr.trackSpeed = 0f;
		}
		
	}
}
