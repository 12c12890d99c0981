/// <summary>
/// Supported languages, each tagged with a LanguageFileName giving its strings file name, such as
/// strings_pl for Polish; the member spelled Francis maps to strings_fr.
/// </summary>
public enum Language {
	[LanguageFileName("strings_en")]
	English,
    [LanguageFileName("strings_pl")]
	Polish,
    [LanguageFileName("strings_fr")]
	Francis,
    [LanguageFileName("strings_es")]
	Spanish,
    [LanguageFileName("strings_de")]
	German,
    [LanguageFileName("strings_it")]
	Italian,
    [LanguageFileName("strings_pt")]
	Brazilian,
    [LanguageFileName("strings_ru")]
	Russian,
    [LanguageFileName("strings_tr")]
    Turkish
}
