using System.Collections.Generic;

using UnityEngine;

namespace ST
{
	/// <summary>
	/// Fades the alpha of the toolkit sprites and text meshes of the object (and of all its
	/// children when recursive) toward a target alpha at a rate in alpha per second. With a start
	/// alpha they are first set to it; otherwise each fades from its own alpha.
	/// </summary>
	public class RecursiveVisibilityTransform : ITransform
	{
		#region Fields

		private bool recursive;

		private bool hasStartAlpha;

		private float startAlpha;

		private float targetAlpha;

		private float rate;

		private List<tk2dSprite> sprites = new List<tk2dSprite>();

		private List<tk2dTextMesh> textMeshes = new List<tk2dTextMesh>();

		#endregion Fields

		public RecursiveVisibilityTransform(bool recursive, float targetAlpha, float rate)
		{
			this.recursive = recursive;
			this.targetAlpha = targetAlpha;
			this.rate = rate;
		}

		public RecursiveVisibilityTransform(float startAlpha, float targetAlpha, float rate)
			: this(true, targetAlpha, rate)
		{
			this.startAlpha = startAlpha;
			hasStartAlpha = true;
		}

		public RecursiveVisibilityTransform(float targetAlpha, float rate)
			: this(true, targetAlpha, rate)
		{
		}

		#region Protected methods

		protected override void DoActivate(GameObject obj)
		{
			sprites.Clear();
			textMeshes.Clear();
			if (recursive)
			{
				sprites.AddRange(obj.GetComponentsInChildren<tk2dSprite>(true));
				textMeshes.AddRange(obj.GetComponentsInChildren<tk2dTextMesh>(true));
			}
			else
			{
				if (obj.GetComponent<tk2dSprite>() != null)
				{
					sprites.Add(obj.GetComponent<tk2dSprite>());
				}
				if (obj.GetComponent<tk2dTextMesh>() != null)
				{
					textMeshes.Add(obj.GetComponent<tk2dTextMesh>());
				}
			}
			if (hasStartAlpha)
			{
				SetAll(startAlpha, float.MaxValue);
			}
		}

		/// <summary>
		/// Finished when every alpha has reached the target; a zero rate sets it at once.
		/// </summary>
		protected override bool DoTransform(GameObject obj, float dt)
		{
			float step = (rate > 0f) ? rate * dt : float.MaxValue;
			return SetAll(targetAlpha, step);
		}

		#endregion Protected methods

		#region Private methods

		private bool SetAll(float alpha, float maxStep)
		{
			bool reached = true;
			foreach (tk2dSprite sprite in sprites)
			{
				if (sprite == null)
				{
					continue;
				}
				Color color = sprite.color;
				color.a = MoveTowards(color.a, alpha, maxStep);
				sprite.color = color;
				reached &= color.a == alpha;
			}
			foreach (tk2dTextMesh textMesh in textMeshes)
			{
				if (textMesh == null)
				{
					continue;
				}
				Color color = textMesh.color;
				color.a = MoveTowards(color.a, alpha, maxStep);
				textMesh.color = color;
				textMesh.Commit();
				reached &= color.a == alpha;
			}
			return reached;
		}

		private static float MoveTowards(float current, float target, float maxStep)
		{
			if (Mathf.Abs(target - current) <= maxStep)
			{
				return target;
			}
			return current + Mathf.Sign(target - current) * maxStep;
		}

		#endregion Private methods
	}
}
