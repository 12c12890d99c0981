using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Runs tasks later: after a number of seconds, or after a number of frames (0 = on the next
/// update). Every task gets an id (never 0) by which it can be cancelled before it runs.
/// </summary>
public class Scheduler : MonoBehaviour
{
	#region Nested types

	private class ScheduledTask
	{
		public int Id;
		public bool ByFrame;
		public float DueTime;
		public int FramesLeft;
		public ActionDelegate Action;
	}

	#endregion Nested types

	#region Fields

	private static Scheduler instance;

	private readonly List<ScheduledTask> tasks = new List<ScheduledTask>();

	private int lastId;

	#endregion Fields

	#region Properties

	/// <summary>
	/// Created on first use as a new GameObject if none exists.
	/// </summary>
	public static Scheduler Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("Scheduler").AddComponent<Scheduler>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	#endregion Properties

	#region Public methods

	public int AddTask(float seconds, ActionDelegate action)
	{
		ScheduledTask task = NewTask(action);
		task.DueTime = Time.time + seconds;
		return task.Id;
	}

	public int AddTaskAtFrame(int frames, ActionDelegate action)
	{
		ScheduledTask task = NewTask(action);
		task.ByFrame = true;
		task.FramesLeft = frames;
		return task.Id;
	}

	/// <summary>
	/// An unknown id, or the id of a task that already ran, is ignored.
	/// </summary>
	public void CancelTask(int id)
	{
		tasks.RemoveAll(task => task.Id == id);
	}

	/// <summary>
	/// Drops every pending task.
	/// </summary>
	public void Clear()
	{
		tasks.Clear();
	}

	#endregion Public methods

	#region Unity functions

	public void Update()
	{
		// Tasks added while these run wait for the next update.
		foreach (ScheduledTask task in tasks.ToArray())
		{
			if (!tasks.Contains(task))
			{
				continue;
			}
			if (task.ByFrame)
			{
				if (task.FramesLeft > 0)
				{
					task.FramesLeft--;
					continue;
				}
			}
			else if (Time.time < task.DueTime)
			{
				continue;
			}
			tasks.Remove(task);
			if (task.Action != null)
			{
				task.Action();
			}
		}
	}

	#endregion Unity functions

	#region Private methods

	private ScheduledTask NewTask(ActionDelegate action)
	{
		ScheduledTask task = new ScheduledTask();
		task.Id = ++lastId;
		task.Action = action;
		tasks.Add(task);
		return task;
	}

	#endregion Private methods
}
