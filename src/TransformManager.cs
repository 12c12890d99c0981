using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Runs lists of ITransforms on their GameObjects. The transforms of one list run one after
/// another, one step a frame; lists run side by side, also on the same object. Each stage is
/// reported through the list's TransformExecutionDelegates: OnListBegin, then OnTransformBegin and
/// OnTransformEnd for every transform, then OnListFinished. A cancelled list reports only
/// OnTransformCancel for the transform it stopped at.
/// </summary>
public class TransformManager : MonoBehaviour
{
	#region Nested types

	private class TransformList
	{
		public int Id;
		public GameObject Target;
		public ITransform[] Transforms;
		public int Current;
		public bool CurrentStarted;
		public TransformExecutionDelegate Callback;
	}

	#endregion Nested types

	#region Fields

	private static TransformManager instance;

	private readonly List<TransformList> lists = new List<TransformList>();

	private int lastId;

	#endregion Fields

	#region Properties

	/// <summary>
	/// Created on first use as a new GameObject if none exists.
	/// </summary>
	public static TransformManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("TransformManager").AddComponent<TransformManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	#endregion Properties

	#region Public methods

	public int AddTransform(GameObject obj, params ITransform[] transforms)
	{
		return AddTransform(obj, null, transforms);
	}

	/// <summary>
	/// Queues the transforms as one list on obj and answers its id (never 0). Every transform is
	/// initialised at once; the first step runs on the next update.
	/// </summary>
	public int AddTransform(GameObject obj, TransformExecutionDelegate onEvent, params ITransform[] transforms)
	{
		TransformList list = new TransformList();
		list.Id = ++lastId;
		list.Target = obj;
		list.Transforms = transforms ?? new ITransform[0];
		list.Callback = onEvent;
		foreach (ITransform transform in list.Transforms)
		{
			transform.Init(obj);
		}
		lists.Add(list);
		return list.Id;
	}

	/// <summary>
	/// Adds one more listener to a running list; an unknown or finished id is ignored.
	/// </summary>
	public void AddDelegateToTransform(int id, TransformExecutionDelegate onEvent)
	{
		TransformList list = Find(id);
		if (list != null)
		{
			list.Callback += onEvent;
		}
	}

	/// <summary>
	/// Stops the list and reports OnTransformCancel for the transform it had reached, even when
	/// that one had not started yet. An unknown or finished id is ignored.
	/// </summary>
	public void Cancel(int id)
	{
		TransformList list = Find(id);
		if (list == null)
		{
			return;
		}
		lists.Remove(list);
		if (list.Current < list.Transforms.Length)
		{
			Raise(list, list.Transforms[list.Current], TransformEventType.OnTransformCancel);
		}
	}

	/// <summary>
	/// Drops every list without reporting anything.
	/// </summary>
	public void RemoveAllTransforms()
	{
		lists.Clear();
	}

	#endregion Public methods

	#region Unity functions

	public void Update()
	{
		float dt = Time.deltaTime;
		foreach (TransformList list in lists.ToArray())
		{
			// Lists cancelled by a callback earlier in this frame are skipped.
			if (lists.Contains(list))
			{
				Step(list, dt);
			}
		}
	}

	#endregion Unity functions

	#region Private methods

	private void Step(TransformList list, float dt)
	{
		// A destroyed object ends its lists silently.
		if (list.Target == null)
		{
			lists.Remove(list);
			return;
		}

		if (list.Current >= list.Transforms.Length)
		{
			Finish(list);
			return;
		}

		ITransform transform = list.Transforms[list.Current];
		if (!list.CurrentStarted)
		{
			if (list.Current == 0)
			{
				Raise(list, transform, TransformEventType.OnListBegin);
				if (!lists.Contains(list))
				{
					return;
				}
			}
			list.CurrentStarted = true;
			transform.Activate(list.Target);
			Raise(list, transform, TransformEventType.OnTransformBegin);
			if (!lists.Contains(list))
			{
				return;
			}
		}

		if (!transform.Step(list.Target, dt) || !lists.Contains(list))
		{
			return;
		}

		list.Current++;
		list.CurrentStarted = false;
		Raise(list, transform, TransformEventType.OnTransformEnd);
		if (list.Current >= list.Transforms.Length && lists.Contains(list))
		{
			Finish(list);
		}
	}

	private void Finish(TransformList list)
	{
		lists.Remove(list);
		ITransform last = list.Transforms.Length > 0 ? list.Transforms[list.Transforms.Length - 1] : null;
		Raise(list, last, TransformEventType.OnListFinished);
	}

	private void Raise(TransformList list, ITransform transform, TransformEventType eventType)
	{
		if (list.Callback != null)
		{
			list.Callback(list.Id, list.Target, transform, eventType);
		}
	}

	private TransformList Find(int id)
	{
		foreach (TransformList list in lists)
		{
			if (list.Id == id)
			{
				return list;
			}
		}
		return null;
	}

	#endregion Private methods
}
