/*
 * Shows a sequence of localized credit pages in a tutorial text window, putting each page through
 * a fade-in, a timed hold and a fade-out. StartCredits shows the first page.
 * OnCreditsFadeInFinished schedules the hold, and OnCreditsFadeOutFinished advances the page and
 * fades it in again, so the loop runs until the last page fades the whole window out. PauseCredits
 * cancels the pending hold, and RunCredits resumes the loop.
 */
using UnityEngine;

public class TutorialCredits : TutorialTextWindow
{
	private int creditsSchedulerId;
	private bool isRefuelVisible;
	/// <summary>
	/// Page ids run from 203 to 210, then jump to 342 and end at maxCreditsTextId (343).
	/// </summary>
	private int creditsTextId = 203;
	private int maxCreditsTextId = 343;
	
	public void RefuelVisible(bool visible)
	{
		this.isRefuelVisible = visible;
	}
	
	public void StartCredits()
	{
		this.text.text = LanguageManager.Instance.Text[this.creditsTextId];
		this.text.Commit();
		FadeIn(OnCreditsFadeInFinished);
	}
	
	public void NextCredits()
	{
		// Trace: 209 becomes 210, 210 jumps to 342 and 342 becomes 343. At 343 no branch matches,
		// so the id stays put and the last page is shown again.
		if ((this.creditsTextId < 210) || (this.creditsTextId == 342))
		{
			this.creditsTextId++;
		}
		else
		{
			if (this.creditsTextId == 210)
			{
				this.creditsTextId = 342;
			}
		}
		this.text.text = LanguageManager.Instance.Text[this.creditsTextId];
		this.text.Commit();
	}
	
	public void PauseCredits(bool withFullFade)
	{
		Scheduler.Instance.CancelTask(this.creditsSchedulerId);
		if (withFullFade == true)
		{
			this.RunFadeOutAnimation(this.text.gameObject, delegate() {
				this.SetEnabled(false);
			});
		}
		else
		{
			this.RunFadeOutAnimation(this.text.gameObject, null);
		}
	}
	
	public void RunCredits(bool withFullFade)
	{
		if (this.creditsTextId < this.maxCreditsTextId)
		{
			// Resumes only when the refuel flag equals withFullFade, and the page is advanced
			// before it fades in.
			if ((this.isRefuelVisible == true && withFullFade == true) || (this.isRefuelVisible == false && withFullFade == false))
			{
				this.NextCredits();
				if (withFullFade == true)
				{
					this.RunFadeInAnimation(this.gameObject, this.OnCreditsFadeInFinished);
					Scheduler.Instance.AddTask(0.1f, delegate() {
						this.SetEnabled(true);
					});
				}
				else
				{
					this.RunFadeInAnimation(this.text.gameObject, this.OnCreditsFadeInFinished);
				}
			}
		}
	}
	
	/// <summary>
	/// The hold in seconds is the number of non-empty lines. For example, "A\n\nB" splits into
	/// three parts with one empty, giving 2.
	/// </summary>
	private int CreditsLengthInTime()
	{
		string credits = LanguageManager.Instance.Text[this.creditsTextId];
		string[] split = credits.Split('\n');
		int spaces = 0;
		for (int i = 0; i < split.Length; ++i)
		{
			if (split[i].Length == 0)
			{
				++spaces;
			}
		}
		int length = split.Length - spaces;
		return length;
	}
	
	private void OnCreditsFadeInFinished()
	{
		// The task id is stored so that PauseCredits can cancel the hold before it fires.
		this.creditsSchedulerId = Scheduler.Instance.AddTask(this.CreditsLengthInTime(), delegate() {
			if (this.creditsTextId == this.maxCreditsTextId)
			{
				this.RunFadeOutAnimation(this.gameObject, null);	
			}
			else
			{
				this.RunFadeOutAnimation(this.text.gameObject, OnCreditsFadeOutFinished);
			}
		});
	}
	
	private void OnCreditsFadeOutFinished()
	{
		this.NextCredits();
		this.RunFadeInAnimation(this.text.gameObject, this.OnCreditsFadeInFinished);
	}
}
