/*
 * Tracks whether the game runs offline. It starts offline; Start keeps it offline unless the
 * initial scene is LoginScene and sets OnlyGame when that scene is WorldScene; any extension
 * response while TimeToBeSure is positive marks it online.
 */
using UnityEngine;

public class OfflineMode : MonoBehaviour
{
	public static float TimeToBeSure = 30f;

	public static bool IsOffline { get; private set; }

	public static bool OnlyGame { get; private set; }

	static OfflineMode()
	{
		IsOffline = true;
		SFSAPIExtensionResponses.onRequestResponse += OnRequestResponse;
	}

	public void Awake()
	{
		AdsCounter.ApplicationStartCounter++;
	}

	public void Start()
	{
		OnlyGame = SceneManager.Instance.InitialScene == "WorldScene";
		IsOffline = SceneManager.Instance.InitialScene != "LoginScene";
	}

	private static void OnRequestResponse(RequestType type, SFSAPIExtensionResponses.ExtensionResponseErrorCode errorCode, object parameters)
	{
		if (TimeToBeSure > 0f)
		{
			IsOffline = false;
		}
	}
}
