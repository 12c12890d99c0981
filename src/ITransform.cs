global using ITransform = ST.ITransform;

using UnityEngine;

namespace ST
{
	/// <summary>
	/// Base of every per-frame animation run by TransformManager (a class, despite the "I").
	/// DoInit runs when its list is added, DoActivate when it becomes the running transform, and
	/// DoTransform once a frame until it answers true (finished).
	/// The global alias above makes the same type reachable as ITransform and as ST.ITransform.
	/// </summary>
	public abstract class ITransform
	{
		#region Protected methods

		protected virtual void DoInit(GameObject obj)
		{
		}

		protected virtual void DoActivate(GameObject obj)
		{
		}

		protected abstract bool DoTransform(GameObject obj, float dt);

		#endregion Protected methods

		#region Internal methods

		internal void Init(GameObject obj)
		{
			DoInit(obj);
		}

		internal void Activate(GameObject obj)
		{
			DoActivate(obj);
		}

		internal bool Step(GameObject obj, float dt)
		{
			return DoTransform(obj, dt);
		}

		#endregion Internal methods
	}
}
