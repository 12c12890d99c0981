/*
 * Holds a global tutorial flag and state. Activating or deactivating resets the state to BEGIN,
 * and every TutorialMode component clears the flag in both Awake and Start.
 */
using UnityEngine;

public class TutorialMode : MonoBehaviour
{
	public static TutorialState State = TutorialState.BEGIN;

	public static bool IsTutorial { get; set; }

	public void Start()
	{
		TutorialMode.IsTutorial = false;
	}

	public void Awake()
	{
		TutorialMode.IsTutorial = false;
	}

	public static void ActivateTutorial()
	{
		TutorialMode.IsTutorial = true;
		TutorialMode.State = TutorialState.BEGIN;
	}

	public static void DeactivateTutorial()
	{
		TutorialMode.IsTutorial = false;
		TutorialMode.State = TutorialState.BEGIN;
	}
}
