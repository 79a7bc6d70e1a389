/// <summary>
/// Enums shared by the game's managers and dialogs.
/// </summary>
public static class GameEnum
{
	/// <summary>Whether a blocker dialog has been shown (kept in PlayerPrefs as an int).</summary>
	public enum DialogBlockerState
	{
		NotSeen,
		Seen
	}
}
