/// <summary>
/// A stopwatch kept on the settings for timing code while debugging.
/// </summary>
public class CodeTimer : System.Diagnostics.Stopwatch
{
}
