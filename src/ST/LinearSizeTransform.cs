using UnityEngine;

namespace ST
{
	/// <summary>
	/// Changes the local scale linearly to a target scale over the given time.
	/// </summary>
	public class LinearSizeTransform : ITransform
	{
		private Vector3 target;

		private float time;

		private Vector3 start;

		private float elapsed;

		public LinearSizeTransform(Vector3 target, float time)
		{
			this.target = target;
			this.time = time;
		}

		protected override void DoActivate(GameObject obj)
		{
			start = obj.transform.localScale;
			elapsed = 0f;
		}

		protected override bool DoTransform(GameObject obj, float dt)
		{
			elapsed += dt;
			if (elapsed >= time)
			{
				obj.transform.localScale = target;
				return true;
			}
			obj.transform.localScale = start + (target - start) * (elapsed / time);
			return false;
		}
	}
}
