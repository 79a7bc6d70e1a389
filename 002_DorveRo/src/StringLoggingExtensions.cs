/// <summary>
/// Colours of the log's rich text; the names are the engine console's colour names.
/// </summary>
public enum LogColor
{
    cyan,
    lightblue,
    magenta,
    red,
    white
}

/// <summary>
/// Marks up log text with the engine console's rich-text tags.
/// </summary>
public static class StringLoggingExtensions
{
    public static string Colored(this string text, LogColor color)
    {
        return string.Format("<color={0}>{1}</color>", color, text);
    }

    public static string Sized(this string text, int size)
    {
        return string.Format("<size={0}>{1}</size>", size, text);
    }

    public static string Bold(this string text)
    {
        return "<b>" + text + "</b>";
    }

    public static string Italics(this string text)
    {
        return "<i>" + text + "</i>";
    }
}
