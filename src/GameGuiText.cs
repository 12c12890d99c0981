/*
 * Shows two kinds of overlay: a turn announcement that flips a large text in and out on a
 * coroutine, and a chat bubble above a tank. The bubble springs open, stays until a tap or until
 * five seconds pass, then shrinks away. ShowChat, HideChat and the press handlers share the chat's
 * visibility flag, timer id, callback and touched-finger list. The handlers are registered only
 * while the bubble is fully open.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ST;

public class GameGuiText : MonoBehaviour
{
	/// <summary>
	/// Finger ids pressed since the bubble finished opening; only releasing one of these closes the
	/// chat, so a touch that began earlier cannot.
	/// </summary>
	List<int> pressedSinceChatStarted = new List<int>();
	private ActionDelegate onChatHidden;
	private bool isChatVisible;
	private int hideChatSchedulerId;

	public tk2dSprite ChatBackground;
	public tk2dTextMesh ChatText;

	public void FitToResolution()
	{
		PositionHelper.AdjustSizePerserveAspect(ChatBackground.gameObject, MainMenuManager.Instance.MenuCamera, Axis.X, 0.6f, new Axis[2]{Axis.X, Axis.Y});
	}

	public void ShowTurnText(bool player, ActionDelegate onFinish)
	{
		// Any running announcement is stopped before a new one starts (it is this script's only
		// coroutine; StopCoroutine by name cannot stop one started from an IEnumerator).
		StopAllCoroutines();
		StartCoroutine(DoShowWelcomeText(player, onFinish));
	}

	public void ShowChat(bool player, string text, ActionDelegate onFinish)
	{
		onChatHidden = onFinish;
		Tank tank = player ? Map.Instance.PlayerTank : Map.Instance.EnemyTank;

		SphereCollider sphereCollider = tank.transform.FindChild("Collider/ColliderBody").collider as SphereCollider;

		Vector3 tankPos = sphereCollider.transform.position;

		Vector3 screenPos = GameCamera.Instance.camera.WorldToScreenPoint(tankPos);

		Vector3 backgroundPos = MainMenuManager.Instance.MenuCamera.ScreenToWorldPoint(screenPos);

		// The bubble is raised by four sphere radii, converted from game-camera to menu-camera
		// units: with menu size 10, game size 20 and radius 1 it sits 4 × 10 / 20 × 1 = 2 units
		// above the tank, at a depth offset of 45.
		ChatBackground.transform.position = backgroundPos + new Vector3(0, 4 * MainMenuManager.Instance.MenuCamera.orthographicSize / GameCamera.Instance.camera.orthographicSize * sphereCollider.radius, 45);

		// Text wraps to 93% of the bubble's width.
		float maxSize = 0.93f * PositionHelper.GetSize(ChatBackground.gameObject).x;

		ChatText.text = text;
		ChatText.Commit();

		TextHelper.WrapLines(ChatText, maxSize, 4, 0.25f);

		ChatBackground.renderer.enabled = true;
		ChatText.renderer.enabled = true;

		// The bubble's own scale is saved as the spring target, and the bubble starts from zero.
		Vector3 startSize = ChatBackground.transform.localScale;
		ChatBackground.transform.localScale = Vector3.zero;

		SpringScaleTransform scale = new SpringScaleTransform(startSize, .5f, 1.1f*startSize, 0.9f, false);
		TransformManager.Instance.AddTransform(ChatBackground.gameObject, (id, obj, transform, t) => {
			if(t == TransformEventType.OnListFinished)
			{
				pressedSinceChatStarted.Clear();
				// Removed first so a chat shown over a visible one does not register them twice.
				InputManager.Instance.delegateOnPressStarted[InputLayer.Menu] -= OnPress;
				InputManager.Instance.delegateOnPressEnded[InputLayer.Menu] -= OnRelease;
				InputManager.Instance.delegateOnPressStarted[InputLayer.Menu] += OnPress;
				InputManager.Instance.delegateOnPressEnded[InputLayer.Menu] += OnRelease;

				isChatVisible = true;

				// The five-second auto-hide starts only once the opening animation ends;
				// isChatVisible stops it from hiding a chat already closed by a tap.
				hideChatSchedulerId = Scheduler.Instance.AddTask(5f, () => {
					if(isChatVisible) HideChat();
				});
			}
		}, scale);
	}

	void HideChat()
	{
		isChatVisible = false;

		// The timer and handlers are removed at once, so a later release during the shrink finds
		// nothing registered.
		Scheduler.Instance.CancelTask(hideChatSchedulerId);

		InputManager.Instance.delegateOnPressStarted[InputLayer.Menu] -= OnPress;
		InputManager.Instance.delegateOnPressEnded[InputLayer.Menu]   -= OnRelease;

		Vector3 initSize = ChatBackground.transform.localScale;

		LinearSizeTransform scale = new LinearSizeTransform(Vector3.zero, 0.5f);
		TransformManager.Instance.AddTransform(ChatBackground.gameObject, (id, obj, transform, t) => {
			if(t == TransformEventType.OnListFinished)
			{
				// The full scale is restored after the shrink so that the next ShowChat reads it
				// as its target.
				ChatBackground.transform.localScale = initSize;
				ChatBackground.renderer.enabled = false;
				ChatText.renderer.enabled = false;
				if(onChatHidden != null) onChatHidden();
			}
		}, scale);
	}

	void OnPress(Press[] touches)
	{
		foreach(Press touch in touches)
		{
			// Every press is recorded, duplicates included; only membership matters on release.
			pressedSinceChatStarted.Add(touch.fingerId);
		}
	}

	void OnRelease(Press[] touches)
	{
		foreach(Press touch in touches)
		{
			if(pressedSinceChatStarted.Contains(touch.fingerId))
			{
				HideChat();
				return;
			}
		}
	}

	IEnumerator DoShowWelcomeText(bool player, ActionDelegate onFinish)
	{
		string welcomeText = null;
		string playerName = null;

		if(OfflineMode.IsOffline)
		{
			// Offline play uses two fixed names.
			playerName = player ? "Player" : "Hermenegilda";
		}
		else
		{
			playerName = player ? CurrentPlayer.Name : InputFieldValidation.Instance.hideNotAllowedCharacters(GameManager.CurrentEnemy.Name);
            // A name longer than 12 characters gets a trailing line break, so any text after
            // [NAME] starts on a new line.
            if (playerName.Length > 12)
                playerName = playerName + "\n";
		}

		// The [NAME] text is used while the enemy's tank is current; otherwise the your-turn text
		// is used, and playerName is ignored.
		if(Map.Instance.CurrentTank == Map.Instance.EnemyTank)
		{
			welcomeText = LanguageManager.Instance.Text[LanguageManager.PlayerCameText].Replace("[NAME]", playerName);
		}
		else
		{
			welcomeText = LanguageManager.Instance.Text[LanguageManager.YourTurnText];
		}

		// This method has no yield, so it runs at once and hands back the DoShowText iterator for
		// StartCoroutine to drive.
		return DoShowText(welcomeText, onFinish);
	}

	IEnumerator DoShowText(string text, ActionDelegate onFinish)
	{
		float flipInTime = 0.3f;
		float holdTime = 0.9f;
		float flipOutTime = 0.3f;
		float maxScale = 12.0f;

		tk2dTextMesh announcementText = transform.FindChild("Text").GetComponent<tk2dTextMesh>();
		tk2dTextMesh shadow = transform.FindChild("Text/TextShadow").GetComponent<tk2dTextMesh>();

		announcementText.scale = new Vector3(maxScale, maxScale, maxScale);
		shadow.scale = new Vector3(maxScale, maxScale, maxScale);

		announcementText.renderer.enabled = true;
		shadow.renderer.enabled = true;

		announcementText.text = text;
		shadow.text = text;

		announcementText.Commit();
		shadow.Commit();
		
		shadow.renderer.material.shader = Shader.Find("Tanki/ShadowText");

		float time     = flipInTime;
		float rotation = 90.0f;
		// 90 degrees over 0.3 s gives 300 degrees per second; the text turns from 90 to 0, and
		// later at the same rate from 0 to about -90 as it flips out.
		float velocity = 90.0f / time;

		announcementText.transform.localRotation = Quaternion.Euler(rotation, 0, 0);

		while(time > 0)
		{
			rotation -= velocity * Time.deltaTime;
			time     -= Time.deltaTime;
			announcementText.transform.localRotation = Quaternion.Euler(rotation, 0, 0);
			yield return 0;
		}

		// Snapping to 0 removes the overshoot left by the last frame step before the hold.
		rotation = 0;
		announcementText.transform.localRotation = Quaternion.Euler(rotation, 0, 0);
		yield return new WaitForSeconds(holdTime);

		time = flipOutTime;

		while(time > 0)
		{
			rotation -= velocity * Time.deltaTime;
			time     -= Time.deltaTime;
			announcementText.transform.localRotation = Quaternion.Euler(rotation, 0, 0);
			yield return 0;
		}

		announcementText.renderer.enabled = false;
		shadow.renderer.enabled = false;

		if(onFinish != null)
		{
			onFinish();
		}
	}
}
