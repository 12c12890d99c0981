using System;

using UnityEngine;

using Xunit;

/// <summary>
/// The tutorial credits as the game runs them: texts from LanguageManager, fades through
/// TransformManager (RecursiveVisibilityTransform), the hold between texts through Scheduler.
/// </summary>
public class ServicesTests : IDisposable
{
	public ServicesTests()
	{
		Engine.Reset();
	}

	public void Dispose()
	{
		Engine.Reset();
	}

	[Fact]
	public void CreditsFadeInHoldAndFadeOutToTheNextText()
	{
		TutorialCredits credits = MakeCredits();
		tk2dSprite window = credits.GetComponent<tk2dSprite>();

		credits.StartCredits();
		Assert.Equal("Game design\nThe design team", Shown(credits));

		// Fade-in from alpha 0 at 1 per second.
		Frames(15);
		Assert.InRange(window.color.a, 0.3f, 0.7f);
		Frames(20);
		Assert.Equal(1f, window.color.a);

		// Two lines are held for 2 s, then the text fades out in 1 s and the next one comes.
		Frames(60);
		Assert.Equal("Game design\nThe design team", Shown(credits));
		Frames(60);
		Assert.Equal(LanguageManager.Instance.Text[204], Shown(credits));
		Assert.Equal("Programming\nThe programming team", Shown(credits));
	}

	[Fact]
	public void PausedCreditsNeverMoveOn()
	{
		TutorialCredits credits = MakeCredits();
		credits.StartCredits();
		Frames(40);

		// The pending hold task is cancelled, so the chain stops at the first text.
		credits.PauseCredits(false);
		Frames(200);

		Assert.Equal("Game design\nThe design team", Shown(credits));
		Assert.Equal(0f, credits.transform.FindChild("Text").GetComponent<tk2dTextMesh>().color.a);
	}

	[Fact]
	public void CreditsShowTheTextsOfTheLanguageChosen()
	{
		// A Polish strings file next to the game, as a build shipping it would have.
		string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "strings_pl.txt");
		string[] lines = new string[210];
		lines[202] = "Projekt gry\\nZespol projektowy";
		System.IO.File.WriteAllLines(file, lines);
		try
		{
			TutorialCredits credits = MakeCredits();
			LanguageManager.Instance.CurrentLanguage = Language.Polish;

			credits.StartCredits();

			Assert.Equal("Projekt gry\nZespol projektowy", Shown(credits));
		}
		finally
		{
			System.IO.File.Delete(file);
		}
	}

	private static TutorialCredits MakeCredits()
	{
		GameObject window = new GameObject("Credits");
		window.AddComponent<tk2dSprite>();
		GameObject text = new GameObject("Text");
		text.AddComponent<tk2dTextMesh>();
		text.transform.parent = window.transform;
		TutorialCredits credits = window.AddComponent<TutorialCredits>();
		// Start looks up the text child.
		Engine.Frame();
		return credits;
	}

	private static string Shown(TutorialCredits credits)
	{
		return credits.transform.FindChild("Text").GetComponent<tk2dTextMesh>().text;
	}

	private static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}
}
