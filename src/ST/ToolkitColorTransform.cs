/*
 * Activation picks the object to colour and records the starting colour of its sprite and text
 * mesh. Each DoTransform call then blends from those starting colours toward the target by the
 * share of time elapsed.
 */
using UnityEngine;

namespace ST
{
	/// <summary>
	/// Fades the colour of the toolkit sprite and text mesh on the object (on its parent when
	/// useParent is set) to a target colour over the given time.
	/// </summary>
	public class ToolkitColorTransform : ITransform
	{
		#region Fields

		private Color target;

		private float time;

		private bool useParent;

		private tk2dSprite sprite;

		private tk2dTextMesh textMesh;

		private Color spriteStart;

		private Color textStart;

		private float elapsed;

		#endregion Fields

		public ToolkitColorTransform(Color target, float time)
			: this(target, time, false)
		{
		}

		public ToolkitColorTransform(Color target, float time, bool useParent)
		{
			this.target = target;
			this.time = time;
			this.useParent = useParent;
		}

		#region Protected methods

		protected override void DoActivate(GameObject obj)
		{
			GameObject colored = obj;
			// Without a parent, the object itself is coloured even when useParent is set.
			if (useParent && obj.transform.parent != null)
			{
				colored = obj.transform.parent.gameObject;
			}
			sprite = colored.GetComponent<tk2dSprite>();
			textMesh = colored.GetComponent<tk2dTextMesh>();
			// A missing component is skipped; with neither present the transform only counts time.
			if (sprite != null)
			{
				spriteStart = sprite.color;
			}
			if (textMesh != null)
			{
				textStart = textMesh.color;
			}
			elapsed = 0f;
		}

		protected override bool DoTransform(GameObject obj, float dt)
		{
			elapsed += dt;
			bool finished = elapsed >= time;
			// For example, with time 0.5 and elapsed 0.2, t is 0.4. Once elapsed reaches time, t
			// is exactly 1, so the colours end on the target.
			float t = finished ? 1f : elapsed / time;
			if (sprite != null)
			{
				sprite.color = Color.Lerp(spriteStart, target, t);
			}
			if (textMesh != null)
			{
				textMesh.color = Color.Lerp(textStart, target, t);
				textMesh.Commit();
			}
			return finished;
		}

		#endregion Protected methods
	}
}
