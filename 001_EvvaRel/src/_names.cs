/// <summary>
/// Names the Mirage game's views share: its game and bundle name, the main bundle, and the
/// sub view camera's object.
/// </summary>
public static class _names
{
	public const string Mirage = "Mirage";
	public const string main = "main";
	public const string SubViewCamera = "SubViewCamera";
}
