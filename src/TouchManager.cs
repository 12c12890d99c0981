using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Tracks the engine's touches as TouchInfos, one per finger. A released finger is kept for one
/// frame with phase Ended (or Canceled) and dropped after. Layers disabled in InputManager see no
/// touches.
/// </summary>
public class TouchManager : MonoBehaviour
{
	#region Predicates

	public static readonly Func<TouchInfo, bool> PressedLastFrame = t => t.Phase == TouchPhase.Began;

	public static readonly Func<TouchInfo, bool> CurrentlyPressed = t => t.Phase != TouchPhase.Ended && t.Phase != TouchPhase.Canceled;

	public static readonly Func<TouchInfo, bool> MovedLastFrame = t => t.Phase == TouchPhase.Moved && t.HasChangedLastFrame;

	public static readonly Func<TouchInfo, bool> ReleasedLastFrame = t => t.Phase == TouchPhase.Ended || t.Phase == TouchPhase.Canceled;

	#endregion Predicates

	#region Fields

	private static TouchManager instance;

	private readonly Dictionary<int, TouchInfo> touches = new Dictionary<int, TouchInfo>();

	private bool refreshedThisFrame;

	#endregion Fields

	#region Properties

	/// <summary>
	/// Created on first use as a new GameObject if none exists.
	/// </summary>
	public static TouchManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("TouchManager").AddComponent<TouchManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	#endregion Properties

	#region Public methods

	public List<TouchInfo> GetTouches(InputLayer layer, Func<TouchInfo, bool> predicate)
	{
		List<TouchInfo> result = new List<TouchInfo>();
		if (!IsLayerEnabled(layer))
		{
			return result;
		}
		Refresh();
		foreach (TouchInfo touch in touches.Values)
		{
			if (predicate == null || predicate(touch))
			{
				result.Add(touch);
			}
		}
		return result;
	}

	/// <summary>
	/// The finger with that id, or null when it is not on the screen.
	/// </summary>
	public TouchInfo GetTouch(InputLayer layer, int id)
	{
		TouchInfo touch;
		if (!IsLayerEnabled(layer))
		{
			return null;
		}
		Refresh();
		return touches.TryGetValue(id, out touch) ? touch : null;
	}

	public TouchInfo GetFirstTouch(InputLayer layer, Func<TouchInfo, bool> predicate)
	{
		List<TouchInfo> found = GetTouches(layer, predicate);
		return (found.Count > 0) ? found[0] : null;
	}

	#endregion Public methods

	#region Unity functions

	public void Update()
	{
		Refresh();
	}

	public void LateUpdate()
	{
		refreshedThisFrame = false;
	}

	#endregion Unity functions

	#region Private methods

	/// <summary>
	/// Reads the engine's touches once a frame, on the first query or in Update, whichever comes
	/// first, so scripts updated before this one see the current frame.
	/// </summary>
	private void Refresh()
	{
		if (refreshedThisFrame)
		{
			return;
		}
		refreshedThisFrame = true;

		float time = Time.time;
		HashSet<int> seen = new HashSet<int>();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			seen.Add(touch.fingerId);
			TouchInfo info;
			if (touches.TryGetValue(touch.fingerId, out info) && CurrentlyPressed(info))
			{
				info.Update(touch.position, touch.phase, time);
			}
			else
			{
				touches[touch.fingerId] = new TouchInfo(touch.fingerId, touch.position, time);
				if (touch.phase != TouchPhase.Began)
				{
					touches[touch.fingerId].Update(touch.position, touch.phase, time);
				}
			}
		}

		foreach (TouchInfo info in new List<TouchInfo>(touches.Values))
		{
			if (seen.Contains(info.Id))
			{
				continue;
			}
			if (CurrentlyPressed(info))
			{
				// A finger gone without an Ended phase counts as released this frame.
				info.Update(info.Position, TouchPhase.Ended, time);
			}
			else
			{
				touches.Remove(info.Id);
			}
		}
	}

	private static bool IsLayerEnabled(InputLayer layer)
	{
		bool enabled;
		return !InputManager.Instance.LayerEnabled.TryGetValue(layer, out enabled) || enabled;
	}

	#endregion Private methods
}
