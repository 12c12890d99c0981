using UnityEngine;

namespace ST
{
	/// <summary>
	/// Spring-like scale: from the current scale to the peak, then back to the target, over the
	/// whole time. peakPhase is the part of the time (0 to 1) spent reaching the peak; for example
	/// (size, 0.5, 1.2 * size, 0.7) grows to 1.2 times size in 0.35 s and settles in 0.15 s.
	/// When relative, target and peak are factors of the scale the transform starts from.
	/// </summary>
	public class SpringScaleTransform : ITransform
	{
		#region Fields

		private Vector3 target;

		private float time;

		private Vector3 peak;

		private float peakPhase;

		private bool relative;

		private Vector3 start;

		private Vector3 currentTarget;

		private Vector3 currentPeak;

		private float elapsed;

		#endregion Fields

		public SpringScaleTransform(Vector3 target, float time, Vector3 peak, float peakPhase)
			: this(target, time, peak, peakPhase, false)
		{
		}

		public SpringScaleTransform(Vector3 target, float time, Vector3 peak, float peakPhase, bool relative)
		{
			this.target = target;
			this.time = time;
			this.peak = peak;
			this.peakPhase = Mathf.Clamp(peakPhase, 0f, 1f);
			this.relative = relative;
		}

		#region Protected methods

		protected override void DoActivate(GameObject obj)
		{
			start = obj.transform.localScale;
			currentTarget = relative ? Vector3.Scale(start, target) : target;
			currentPeak = relative ? Vector3.Scale(start, peak) : peak;
			elapsed = 0f;
		}

		protected override bool DoTransform(GameObject obj, float dt)
		{
			elapsed += dt;
			if (elapsed >= time)
			{
				obj.transform.localScale = currentTarget;
				return true;
			}
			float peakTime = peakPhase * time;
			if (elapsed < peakTime)
			{
				obj.transform.localScale = start + (currentPeak - start) * (elapsed / peakTime);
			}
			else
			{
				obj.transform.localScale = currentPeak + (currentTarget - currentPeak) * ((elapsed - peakTime) / (time - peakTime));
			}
			return false;
		}

		#endregion Protected methods
	}
}
