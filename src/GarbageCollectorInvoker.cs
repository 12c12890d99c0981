using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

/// <summary>
/// Forces a full garbage collection every two seconds outside the world scene, and again whenever a
/// menu finishes loading.
/// </summary>
public class GarbageCollectorInvoker : MonoBehaviour {

	private const float GarbageCollectionPeriod = 2.0f;
	
	public void Start()
	{
		StartCoroutine( RunGarbageCollectorPeriodic(GarbageCollectionPeriod) );
		// Requires MainMenuManager.Instance to exist by the time Start runs.
		MainMenuManager.Instance.OnMenuLoaded += OnMenuLoaded;
	}
	
	private IEnumerator RunGarbageCollectorPeriodic(float period)
	{
		while(true)
		{
			yield return new WaitForSeconds(period);
			// The periodic collection is skipped while the scene named "WorldScene" is current.
			if (SceneManager.Instance.CurrentSceneName != "WorldScene")
			{
				Collect();
			}
		}
	}	
	
	private void OnMenuLoaded(TouchMenuManager menu) 
	{
		Collect();
	}	
	
	private void Collect()
	{
		System.GC.Collect();
	}
}
