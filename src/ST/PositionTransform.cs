using UnityEngine;

namespace ST
{
	/// <summary>
	/// Moves the object in a straight line to a target position over the given time. In object
	/// space the target is a local position (relative to the parent), otherwise a world position.
	/// </summary>
	public class PositionTransform : ITransform
	{
		#region Fields

		private Vector3 target;

		private float time;

		private bool objectSpace;

		private Vector3 start;

		private float elapsed;

		#endregion Fields

		public PositionTransform(Vector3 target, float time)
			: this(target, time, false)
		{
		}

		public PositionTransform(Vector3 target, float time, bool objectSpace)
		{
			this.target = target;
			this.time = time;
			this.objectSpace = objectSpace;
		}

		#region Protected methods

		protected override void DoActivate(GameObject obj)
		{
			start = objectSpace ? obj.transform.localPosition : obj.transform.position;
			elapsed = 0f;
		}

		protected override bool DoTransform(GameObject obj, float dt)
		{
			elapsed += dt;
			// The last step snaps to the target, so overshooting time never leaves it short.
			if (elapsed >= time)
			{
				SetPosition(obj, target);
				return true;
			}
			SetPosition(obj, start + (target - start) * (elapsed / time));
			return false;
		}

		#endregion Protected methods

		#region Private methods

		private void SetPosition(GameObject obj, Vector3 position)
		{
			if (objectSpace)
			{
				obj.transform.localPosition = position;
			}
			else
			{
				obj.transform.position = position;
			}
		}

		#endregion Private methods
	}
}
