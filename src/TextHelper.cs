using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Fits tk2d texts into a width. Widths are measured from the text's rendered bounds, so they
/// include the text's scale.
/// </summary>
public static class TextHelper
{
    #region Constants

    private const string Dots = "...";

    /// <summary>
    /// Each try to fit more words per line shrinks the scale by this factor.
    /// </summary>
    private const float ScaleStep = 0.9f;

    #endregion Constants

    #region Public methods

    public static void WrapLines(tk2dTextMesh text, float maxWidth, int maxLines)
    {
        WrapLines(text, maxWidth, maxLines, 1f);
    }

    /// <summary>
    /// Breaks the text between words into lines no wider than maxWidth; line breaks already in it
    /// are kept. When that takes more than maxLines lines the text is scaled down, step by step, to
    /// at least minScale of its scale; if it still takes more, the lines past maxLines are cut and
    /// the last one ends with dots. A word wider than maxWidth stands alone on its line.
    /// </summary>
    public static void WrapLines(tk2dTextMesh text, float maxWidth, int maxLines, float minScale)
    {
        string original = text.text ?? string.Empty;
        Vector3 originalScale = text.scale;
        float factor = 1f;

        List<string> lines = Wrap(text, original, maxWidth);
        while (lines.Count > maxLines && factor > minScale)
        {
            factor = Mathf.Max(factor * ScaleStep, minScale);
            text.scale = originalScale * factor;
            lines = Wrap(text, original, maxWidth);
        }

        if (lines.Count > maxLines && maxLines > 0)
        {
            lines.RemoveRange(maxLines, lines.Count - maxLines);
            string last = lines[maxLines - 1];
            lines[maxLines - 1] = Shorten(text, last + Dots, maxWidth);
        }

        SetText(text, string.Join("\n", lines.ToArray()));
    }

    /// <summary>
    /// Cuts the end of a text wider than maxWidth and puts dots in its place, so the whole fits.
    /// </summary>
    public static void EndWithDotsIfNeeded(tk2dTextMesh text, float maxWidth)
    {
        string original = text.text ?? string.Empty;
        if (Measure(text, original) <= maxWidth)
        {
            SetText(text, original);
            return;
        }
        SetText(text, Shorten(text, original + Dots, maxWidth));
    }

    #endregion Public methods

    #region Private methods

    private static List<string> Wrap(tk2dTextMesh text, string value, float maxWidth)
    {
        List<string> lines = new List<string>();
        foreach (string paragraph in value.Split('\n'))
        {
            StringBuilder line = new StringBuilder();
            foreach (string word in paragraph.Split(' '))
            {
                if (word.Length == 0)
                {
                    continue;
                }

                if (line.Length == 0)
                {
                    line.Append(word);
                    continue;
                }

                string candidate = line + " " + word;
                if (Measure(text, candidate) <= maxWidth)
                {
                    line.Append(' ').Append(word);
                }
                else
                {
                    lines.Add(line.ToString());
                    line.Length = 0;
                    line.Append(word);
                }
            }
            lines.Add(line.ToString());
        }
        return lines;
    }

    /// <summary>
    /// value ends with dots; characters before the dots are dropped until it fits (the dots alone
    /// at least remain).
    /// </summary>
    private static string Shorten(tk2dTextMesh text, string value, float maxWidth)
    {
        string body = value.Substring(0, value.Length - Dots.Length);
        while (body.Length > 0 && Measure(text, body + Dots) > maxWidth)
        {
            body = body.Substring(0, body.Length - 1);
        }
        return body.TrimEnd(' ') + Dots;
    }

    private static float Measure(tk2dTextMesh text, string value)
    {
        SetText(text, value);
        return Mathf.Abs(PositionHelper.GetSize(text.gameObject).x);
    }

    private static void SetText(tk2dTextMesh text, string value)
    {
        text.text = value;
        text.Commit();
    }

    #endregion Private methods
}
