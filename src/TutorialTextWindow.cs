/*
 * Tutorial text panel that shows localized strings by id in its child Text mesh, wrapped to a
 * share of the menu camera width. It can fade the whole window or just the text. ChangeText chains
 * a text fade-out into TextFadeIn, which blanks, replaces and fades in the new text. Start must
 * run before any text method, because it looks up the mesh.
 */
using UnityEngine;

public class TutorialTextWindow : TutorialElement
{
	protected tk2dTextMesh text;

	protected int currentTutoriaTextId;

	public void Start()
	{
		this.text = base.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
	}

	public void ChangeText(int textId, ActionDelegate onFinish)
	{
		this.ChangeText(textId, 0f, 0.95f, onFinish);
	}

	public void ChangeText(int textId, float offsetX, float screenPercent, ActionDelegate onFinish)
	{
		this.TextFadeOut(delegate
		{
			this.TextFadeIn(textId, offsetX, screenPercent, onFinish);
		});
	}

	public bool CheckText(int textId)
	{
		// True only when textId is the id most recently shown through SetText.
		return (this.currentTutoriaTextId != textId) ? false : true;
	}

	public void SetText(int textId)
	{
		this.SetText(textId, 0f, 0.95f);
	}

	public void SetText(int textId, float offsetX, float screenPercent)
	{
		this.text.text = LanguageManager.Instance.Text[textId];
		this.text.Commit();
		// The offset adds to the current position, so repeated calls with a nonzero offsetX keep
		// moving the text.
		this.text.transform.position += new Vector3(offsetX, 0f, 0f);
		this.currentTutoriaTextId = textId;
		TextHelper.WrapLines(this.text, screenPercent * PositionHelper.GetSize(MainMenuManager.Instance.MenuCamera).x, 4, 0.25f);
	}

	public void FadeIn(ActionDelegate onFinish)
	{
		this.RunFadeInAnimation(base.gameObject, onFinish);
		// The window is enabled 0.1 seconds after its fade starts.
		Scheduler.Instance.AddTask(0.1f, delegate()
		{
			this.SetEnabled(true);
		});
	}

	public void FadeOut(ActionDelegate onFinish)
	{
		this.RunFadeOutAnimation(base.gameObject, onFinish);
	}

	public void TextFadeIn(int textId, ActionDelegate onFinish)
	{
		this.TextFadeIn(textId, 0f, 0.95f, onFinish);
	}

	public void TextFadeIn(int textId, float offsetX, float screenPercent, ActionDelegate onFinish)
	{
		// Alpha is set to zero before the new string goes in, so the string appears only through
		// the fade.
		ChangeAlphaImmediately.Change(this.text.gameObject, 0f);
		this.SetText(textId, offsetX, screenPercent);
		this.RunFadeInAnimation(this.text.gameObject, onFinish);
	}

	public void TextFadeOut(ActionDelegate onFinish)
	{
		this.RunFadeOutAnimation(this.text.gameObject, onFinish);
	}

	public void HideText()
	{
		ChangeAlphaImmediately.Change(this.text.gameObject, 0f);
	}
}
