using UnityEngine;

namespace ST
{
	/// <summary>
	/// Does nothing for the given time; used to delay the next transform of a list.
	/// </summary>
	public class Wait : ITransform
	{
		private float seconds;

		private float elapsed;

		public Wait(float seconds)
		{
			this.seconds = seconds;
		}

		protected override void DoActivate(GameObject obj)
		{
			elapsed = 0f;
		}

		protected override bool DoTransform(GameObject obj, float dt)
		{
			elapsed += dt;
			return elapsed >= seconds;
		}
	}
}
