using UnityEngine;

namespace ST
{
	/// <summary>
	/// Moves the object to a local position (relative to its parent) over the given time.
	/// </summary>
	public class LocalPositionTransform : PositionTransform
	{
		public LocalPositionTransform(Vector3 target, float time)
			: base(target, time, true)
		{
		}
	}
}
