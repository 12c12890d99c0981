using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Rules for what the player types: nicks, e-mail addresses and passwords, and which characters
/// the menu font can draw.
/// </summary>
public class InputFieldValidation
{
	#region Constants

	private const int NickMinLength = 3;

	private const int NickMaxLength = 15;

	private const int PasswordMinLength = 4;

	private const int PasswordMaxLength = 32;

	/// <summary>
	/// Drawn in place of a character the font lacks.
	/// </summary>
	private const char HiddenCharacter = '?';

	/// <summary>
	/// Characters a nick may hold besides letters and digits.
	/// </summary>
	private const string NickExtraCharacters = "_-.";

	private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s\.]+$");

	#endregion

	#region Fields

	private static InputFieldValidation instance;

	#endregion

	#region Properties

	public static InputFieldValidation Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new InputFieldValidation();
			}
			return instance;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// The text with every character the font cannot draw replaced by '?'.
	/// </summary>
	public string hideNotAllowedCharacters(string text)
	{
		if (text == null)
		{
			return null;
		}

		StringBuilder result = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			result.Append(IsDrawable(c) ? c : HiddenCharacter);
		}
		return result.ToString();
	}

	/// <summary>
	/// A nick has 3 to 15 characters, at least one letter, and only letters, digits and "_-.".
	/// </summary>
	public bool nickValid(string nick)
	{
		return nick != null
			&& nick.Length >= NickMinLength
			&& nick.Length <= NickMaxLength
			&& checkIfNickContainsAnyLetter(nick)
			&& !checkIfNickContainsIllegalCharacters(nick);
	}

	public bool emailValid(string email)
	{
		return !string.IsNullOrEmpty(email) && EmailPattern.IsMatch(email);
	}

	/// <summary>
	/// A password has 4 to 32 drawable characters and no white space.
	/// </summary>
	public bool passwordValid(string password)
	{
		if (password == null || password.Length < PasswordMinLength || password.Length > PasswordMaxLength)
		{
			return false;
		}
		foreach (char c in password)
		{
			if (char.IsWhiteSpace(c) || !IsDrawable(c))
			{
				return false;
			}
		}
		return true;
	}

	public bool checkIfNickContainsAnyLetter(string nick)
	{
		foreach (char c in nick)
		{
			if (char.IsLetter(c))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True if the nick holds anything but letters and digits the font can draw and "_-.".
	/// </summary>
	public bool checkIfNickContainsIllegalCharacters(string nick)
	{
		foreach (char c in nick)
		{
			bool allowed = (char.IsLetterOrDigit(c) && IsDrawable(c)) || NickExtraCharacters.IndexOf(c) >= 0;
			if (!allowed)
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	#region Private methods

	/// <summary>
	/// The menu font has printable ASCII, Latin-1 and Latin Extended-A.
	/// </summary>
	private static bool IsDrawable(char c)
	{
		return (c >= ' ' && c <= '~') || (c >= '\u00A0' && c <= '\u017F') || c == '\n';
	}

	#endregion
}
