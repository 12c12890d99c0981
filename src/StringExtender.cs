using System.Text;

/// <summary>
/// String helpers, also called as extension methods.
/// </summary>
public static class StringExtender
{
    /// <summary>
    /// Word-wraps text to lines of at most width characters. Line breaks already in the text are
    /// kept; a word longer than width stands alone on its line.
    /// </summary>
    public static string LineBreaks(this string text, int width)
    {
        if (text == null)
        {
            return null;
        }

        StringBuilder result = new StringBuilder();
        string[] paragraphs = text.Split('\n');
        for (int p = 0; p < paragraphs.Length; p++)
        {
            if (p > 0)
            {
                result.Append('\n');
            }

            int lineLength = 0;
            foreach (string word in paragraphs[p].Split(' '))
            {
                if (word.Length == 0)
                {
                    continue;
                }

                if (lineLength > 0 && lineLength + 1 + word.Length > width)
                {
                    result.Append('\n');
                    lineLength = 0;
                }
                else if (lineLength > 0)
                {
                    result.Append(' ');
                    lineLength++;
                }

                result.Append(word);
                lineLength += word.Length;
            }
        }
        return result.ToString();
    }
}
