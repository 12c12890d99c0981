using System;

using UnityEngine;

/// <summary>
/// Drives one float of the component T on the animated object toward a target at a constant
/// speed (units per second). The value is read once when the transform starts and then carried
/// here, so a setter that rounds it does not stall the animation.
/// </summary>
public class LinearFloatTransform<T> : ITransform where T : Component
{
	#region Fields

	private float target;

	private float velocity;

	private Func<T, float> getValue;

	private Action<T, float> setValue;

	private T component;

	private float value;

	#endregion Fields

	public LinearFloatTransform(float target, float velocity, Func<T, float> getValue, Action<T, float> setValue)
	{
		this.target = target;
		this.velocity = Mathf.Abs(velocity);
		this.getValue = getValue;
		this.setValue = setValue;
	}

	#region Protected methods

	protected override void DoActivate(GameObject obj)
	{
		component = obj.GetComponent<T>();
		value = getValue(component);
	}

	protected override bool DoTransform(GameObject obj, float dt)
	{
		float step = velocity * dt;
		// The last step lands exactly on the target; a zero speed jumps there at once.
		if (velocity <= 0f || Mathf.Abs(target - value) <= step)
		{
			value = target;
			setValue(component, target);
			return true;
		}
		value += (target > value) ? step : -step;
		setValue(component, value);
		return false;
	}

	#endregion Protected methods
}
