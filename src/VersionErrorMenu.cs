/*
 * Shows the version error screen. OnLoad puts the login manager's wrong-version text into the
 * frame text, with each [NL] turned into a line break and the text wrapped with a limit of 40; the
 * upgrade button opens the game's Android market page.
 */
using System;
using UnityEngine;

public class VersionErrorMenu : LoginSceneMenuEvent
{
	public override void Initialize()
	{
		FitToResolution();
	}

	public override void BeforeTransition(bool isDestination)
	{
		Translate();
	}

	public override void OnLoad()
	{
		if (LoginManager.Instance.wrongVersionText != null)
		{
			tk2dTextMesh messageText = base.transform.FindChild("Frame/Text").GetComponent<tk2dTextMesh>();
			messageText.text = StringExtender.LineBreaks(LoginManager.Instance.wrongVersionText.Replace("[NL]", "\n"), 40);
			// Commit is needed for the tk2d text mesh to show the new text.
			messageText.Commit();
		}
	}

	private void FitToResolution()
	{
		base.FitToResolution();
		if (Elements.ContainsKey("UpgradeButton"))
		{
			Elements["UpgradeButton"].GenerateTouchbox();
		}
	}

	public override void OnMenuEvent(MenuElement element, MenuEvent evt)
	{
		if (element.name == "UpgradeButton" && evt.Type == MenuEventType.Special && evt.SpecialValue == 2)
		{
			UpgradeGame();
		}
	}

	private void UpgradeGame()
	{
		string url = string.Empty;
		url = "market://details?id=com.ralvavex.battlefriendsintanks";
		UnityEngine.Application.OpenURL(url);
	}
}
