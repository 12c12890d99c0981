using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loading overlays. Every Show holds a lock, keyed by any object, with an overlay kind (an index
/// into Executors) and a text; Hide with the same key releases it. While a lock is held the
/// overlay of the most important held kind (the lowest index) is shown with the text of its
/// latest lock, and menu input is stopped; the last release hides it. A kind without an executor
/// shows nothing and only stops input.
/// </summary>
public class Loading : MonoBehaviour
{
	#region Nested types

	private class LoadingLock
	{
		public object Key;
		public int Kind;
		public string Text;
	}

	#endregion

	#region Fields

	/// <summary>
	/// The overlay of each kind, by kind.
	/// </summary>
	public ToolkitLoadingExecutor[] Executors = new ToolkitLoadingExecutor[0];

	private List<LoadingLock> locks = new List<LoadingLock>();

	private ToolkitLoadingExecutor shownExecutor;

	private string shownText;

	private bool isInitialized;

	#endregion

	#region Properties

	public static Loading Instance { get; private set; }

	/// <summary>
	/// True while any lock is held.
	/// </summary>
	public bool IsEnabled
	{
		get { return locks.Count > 0; }
	}

	#endregion

	#region MonoBehaviour members

	public void Awake()
	{
		Instance = this;
	}

	public void Start()
	{
		InitializeExecutors();
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	#endregion

	#region Public methods

	public void Show(object lockKey, int kind)
	{
		Show(lockKey, kind, null);
	}

	/// <summary>
	/// Takes the lock, or changes its kind and text if it is already held.
	/// </summary>
	public void Show(object lockKey, int kind, string text)
	{
		LoadingLock loadingLock = locks.Find(l => l.Key == lockKey);
		if (loadingLock != null)
		{
			locks.Remove(loadingLock);
		}
		else
		{
			loadingLock = new LoadingLock();
			loadingLock.Key = lockKey;
		}
		loadingLock.Kind = kind;
		loadingLock.Text = text;
		locks.Add(loadingLock);

		Refresh();
	}

	public void Hide(object lockKey)
	{
		locks.RemoveAll(l => l.Key == lockKey);
		Refresh();
	}

	/// <summary>
	/// Releases every lock.
	/// </summary>
	public void HideAll()
	{
		locks.Clear();
		Refresh();
	}

	#endregion

	#region Private methods

	private void InitializeExecutors()
	{
		if (isInitialized)
		{
			return;
		}
		isInitialized = true;

		foreach (ToolkitLoadingExecutor executor in Executors)
		{
			if (executor != null)
			{
				executor.Initialize();
			}
		}
	}

	private void Refresh()
	{
		InitializeExecutors();

		LoadingLock shown = null;
		foreach (LoadingLock loadingLock in locks)
		{
			if (shown == null || loadingLock.Kind <= shown.Kind)
			{
				shown = loadingLock;
			}
		}

		ToolkitLoadingExecutor executor = null;
		if (shown != null && shown.Kind >= 0 && shown.Kind < Executors.Length)
		{
			executor = Executors[shown.Kind];
		}
		string text = shown != null ? (shown.Text ?? string.Empty) : null;

		if (executor != shownExecutor)
		{
			if (shownExecutor != null)
			{
				shownExecutor.OnThisLoadingHidden();
			}
			shownExecutor = executor;
			shownText = text;
			if (executor != null)
			{
				SetText(executor, text);
				executor.OnThisLoadingShown();
			}
		}
		else if (executor != null && text != shownText)
		{
			shownText = text;
			SetText(executor, text);
		}
	}

	private static void SetText(ToolkitLoadingExecutor executor, string text)
	{
		if (executor.Text != null)
		{
			executor.Text.text = text;
			executor.Text.Commit();
		}
	}

	#endregion
}
