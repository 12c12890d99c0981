using UnityEngine;

/// <summary>
/// Loops a back-and-forth animation on two parts: Part2 rocks about z between −13.5° and 13.5°, and
/// Part3 moves on local y between 0.018 and 0.08, each cycle lasting 1.2 seconds.
/// </summary>
public class Refinery : BackgroundObject
{

	private const float AnimationTime = 1.2f;
	private const float MinPart2Angle = -13.5f;
	private const float MaxPart2Angle = 13.5f;
	private const float MinPart3Pos = 0.018f;
	private const float MaxPart3Pos = 0.08f;

	public Transform Part1;
	public Transform Part2;
	public Transform Part3;

	private float percent = 0.0f;

	private MathFunction part2Function;
	private MathFunction part3Function;
	
	
	public void Awake()
	{
		CreatePart2Function();
		CreatePart3Function();
	}
	
	/// <summary>
	/// Update runs only while enabled, so the animation pauses whenever no camera sees the object.
	/// </summary>
	public void OnBecameVisible()
	{
		enabled = true;
	}
	
	public void OnBecameInvisible()
	{
		enabled = false;
	}

	public void Update()
	{
		AnimatePart2(percent);
		AnimatePart3(percent);
		AdvanceAnimation();
	}
	
	private void CreatePart2Function()
	{
		// The rise and fall are two straight lines joined at the half-cycle. At percent 0.25 the
		// angle is 0; at 0.5 it peaks at 13.5; at 1 it is back to −13.5.
		LinearInterpolation function1 = new LinearInterpolation(0f, MinPart2Angle, 0.5f, MaxPart2Angle);
		LinearInterpolation function2 = new LinearInterpolation(0.5f, MaxPart2Angle, 1f, MinPart2Angle);
		
		IntervalCompositedFunction function = new IntervalCompositedFunction();
		function.AddInterval(0f, 0.5f, function1);
		function.AddInterval(0.5f, 1f, function2);
		
		part2Function = function;
	}
	
	private void CreatePart3Function()
	{
		LinearInterpolation function1 = new LinearInterpolation(0f, MinPart3Pos, 0.5f, MaxPart3Pos);
		LinearInterpolation function2 = new LinearInterpolation(0.5f, MaxPart3Pos, 1f, MinPart3Pos);
		
		IntervalCompositedFunction function = new IntervalCompositedFunction();
		function.AddInterval(0f, 0.5f, function1);
		function.AddInterval(0.5f, 1f, function2);
		
		part3Function = function;
	}
	
	private void AnimatePart2(float percent)
	{
		Vector3 angles = Part2.transform.localEulerAngles;
		// Only z is replaced, so the part's other rotation axes are left as they were.
		angles.z = part2Function.GetValue(percent);
		
		Part2.transform.localEulerAngles = angles;
	}
		
	private void AnimatePart3(float percent)
	{
		Vector3 position = Part3.transform.localPosition;
		position.y = part3Function.GetValue(percent);
		
		Part3.transform.localPosition = position;
	}
	
	private void AdvanceAnimation()
	{
		// Adds this frame's share of the cycle: a 0.6 s frame adds 0.5.
		percent += Time.deltaTime / AnimationTime;
		// Subtracting 1 instead of resetting to 0 keeps the overshoot, so 1.1 becomes 0.1 and the
		// phase stays smooth.
		if (percent > 1.0f)
		{
			percent--;
		}
	}
}
