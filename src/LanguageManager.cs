using System;
using System.Reflection;

using UnityEngine;

/// <summary>
/// Holds the texts of the current language. Text[id] is line id (1-based) of the language's
/// strings file, a TextAsset under Resources named by the LanguageFileName attribute of the
/// Language value. A language whose file is missing keeps the texts already loaded.
/// </summary>
public class LanguageManager : MonoBehaviour
{
	#region Nested types

	/// <summary>
	/// Text ids of the in-game reactions.
	/// </summary>
	public enum ReactionTexts
	{
		SeedCanNotPlace = 11
	}

	#endregion Nested types

	#region Constants

	/// <summary>
	/// Turn banner for the opponent's turn; [NAME] is the opponent's name.
	/// </summary>
	public const int PlayerCameText = 9;

	/// <summary>
	/// Turn banner for the player's own turn.
	/// </summary>
	public const int YourTurnText = 10;

	#endregion Constants

	#region Fields

	private static LanguageManager instance;

	private Language currentLanguage;

	#endregion Fields

	#region Properties

	/// <summary>
	/// Created on first use as a new GameObject if none exists, with the English texts loaded.
	/// </summary>
	public static LanguageManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
				DontDestroyOnLoad(instance.gameObject);
				instance.CurrentLanguage = Language.English;
			}
			return instance;
		}
	}

	/// <summary>
	/// Setting it loads the texts of that language.
	/// </summary>
	public Language CurrentLanguage
	{
		get { return currentLanguage; }
		set
		{
			currentLanguage = value;
			LoadTexts(value);
		}
	}

	/// <summary>
	/// Texts by id; index 0 is unused, so Text[n] is line n of the strings file.
	/// </summary>
	public string[] Text { get; private set; }

	#endregion Properties

	#region Private methods

	private void LoadTexts(Language language)
	{
		TextAsset file = Resources.Load(GetFileName(language)) as TextAsset;
		if (file == null)
		{
			Debug.Log("No strings file for " + language + ", the current texts stay.");
			return;
		}
		string[] lines = file.text.Split('\n');
		string[] texts = new string[lines.Length + 1];
		texts[0] = string.Empty;
		for (int i = 0; i < lines.Length; i++)
		{
			// A line holds one text; "\n" in it stands for a line break.
			texts[i + 1] = lines[i].TrimEnd('\r').Replace("\\n", "\n");
		}
		Text = texts;
	}

	private static string GetFileName(Language language)
	{
		FieldInfo field = typeof(Language).GetField(language.ToString());
		if (field == null)
		{
			return string.Empty;
		}
		LanguageFileNameAttribute attribute = (LanguageFileNameAttribute)Attribute.GetCustomAttribute(field, typeof(LanguageFileNameAttribute));
		return (attribute != null) ? attribute.FileName : string.Empty;
	}

	#endregion Private methods
}
