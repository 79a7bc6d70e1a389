using System.Collections.Generic;

/// <summary>
/// An object group of a TMX map: its attributes and properties and its objects.
/// </summary>
public class TMXObjectGroup
{
	public Dictionary<string, object> properties = new Dictionary<string, object>();
	public List<TMXObjectGroupObject> tmxObjects = new List<TMXObjectGroupObject>();
}
