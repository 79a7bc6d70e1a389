using System.Collections.Generic;

/// <summary>
/// An object of a TMX object group: its attributes (name, type, x, y, width, ...) and its custom
/// properties, together.
/// </summary>
public class TMXObjectGroupObject
{
	public Dictionary<string, object> properties = new Dictionary<string, object>();
}
