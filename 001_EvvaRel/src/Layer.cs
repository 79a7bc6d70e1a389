/// <summary>
/// The engine's built-in layer indices that the code names.
/// </summary>
public enum Layer
{
	UI = 5
}
