using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Turns the engine's touches into press events per input layer: each frame the fingers that
/// went down go to delegateOnPressStarted, the fingers that went up (or are gone) to
/// delegateOnPressEnded, for every layer that is enabled.
/// </summary>
public class InputManager : MonoBehaviour
{
	#region Fields

	private static readonly InputLayer[] Layers = { InputLayer.Menu, InputLayer.Game };

	private static InputManager instance;

	private HashSet<int> pressedFingers = new HashSet<int>();

	public Dictionary<InputLayer, PressDelegate> delegateOnPressStarted = new Dictionary<InputLayer, PressDelegate>();

	public Dictionary<InputLayer, PressDelegate> delegateOnPressEnded = new Dictionary<InputLayer, PressDelegate>();

	#endregion Fields

	#region Properties

	/// <summary>
	/// Created on first use as a new GameObject if none exists.
	/// </summary>
	public static InputManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("InputManager").AddComponent<InputManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	/// <summary>
	/// A disabled layer gets no presses (and no touches from TouchManager).
	/// </summary>
	public Dictionary<InputLayer, bool> LayerEnabled { get; private set; }

	#endregion Properties

	#region Unity functions

	public void Awake()
	{
		LayerEnabled = new Dictionary<InputLayer, bool>();
		foreach (InputLayer layer in Layers)
		{
			LayerEnabled[layer] = true;
			delegateOnPressStarted[layer] = null;
			delegateOnPressEnded[layer] = null;
		}
	}

	public void Update()
	{
		List<Press> started = new List<Press>();
		List<Press> ended = new List<Press>();
		HashSet<int> stillPressed = new HashSet<int>();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				if (pressedFingers.Contains(touch.fingerId))
				{
					ended.Add(new Press(touch.fingerId));
				}
				continue;
			}
			stillPressed.Add(touch.fingerId);
			if (!pressedFingers.Contains(touch.fingerId))
			{
				started.Add(new Press(touch.fingerId));
			}
		}
		// A finger gone without an Ended phase counts as released.
		foreach (int fingerId in pressedFingers)
		{
			if (!stillPressed.Contains(fingerId) && !ended.Exists(press => press.fingerId == fingerId))
			{
				ended.Add(new Press(fingerId));
			}
		}
		pressedFingers = stillPressed;

		if (started.Count > 0)
		{
			Raise(delegateOnPressStarted, started.ToArray());
		}
		if (ended.Count > 0)
		{
			Raise(delegateOnPressEnded, ended.ToArray());
		}
	}

	#endregion Unity functions

	#region Private methods

	private void Raise(Dictionary<InputLayer, PressDelegate> delegates, Press[] presses)
	{
		foreach (InputLayer layer in Layers)
		{
			PressDelegate handler;
			if (LayerEnabled[layer] && delegates.TryGetValue(layer, out handler) && handler != null)
			{
				handler(presses);
			}
		}
	}

	#endregion Private methods
}
