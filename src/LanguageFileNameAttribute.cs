using System;

/// <summary>
/// Names the strings file (a TextAsset under Resources) that holds the texts of a Language value.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LanguageFileNameAttribute : Attribute
{
	public LanguageFileNameAttribute(string fileName)
	{
		FileName = fileName;
	}

	public string FileName { get; private set; }
}
