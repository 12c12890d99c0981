using UnityEngine;

/// <summary>
/// State of one finger as TouchManager tracks it from frame to frame.
/// </summary>
public class TouchInfo
{
	public int Id { get; private set; }

	/// <summary>
	/// Screen position in pixels.
	/// </summary>
	public Vector2 Position { get; private set; }

	public TouchPhase Phase { get; private set; }

	/// <summary>
	/// Whether position or phase changed in the last frame.
	/// </summary>
	public bool HasChangedLastFrame { get; private set; }

	public Vector2 DeltaFromLastFrame { get; private set; }

	/// <summary>
	/// Seconds since the previous update of this finger.
	/// </summary>
	public float TimeFromLastFrame { get; private set; }

	private float lastUpdateTime;

	public TouchInfo(int id, Vector2 position, float time)
	{
		Id = id;
		Position = position;
		Phase = TouchPhase.Began;
		HasChangedLastFrame = true;
		DeltaFromLastFrame = Vector2.zero;
		lastUpdateTime = time;
	}

	/// <summary>
	/// Takes the finger's new state for this frame.
	/// </summary>
	public void Update(Vector2 position, TouchPhase phase, float time)
	{
		DeltaFromLastFrame = position - Position;
		HasChangedLastFrame = DeltaFromLastFrame != Vector2.zero || phase != Phase;
		Position = position;
		Phase = phase;
		TimeFromLastFrame = time - lastUpdateTime;
		lastUpdateTime = time;
	}
}
