using System.Collections.Generic;

/// <summary>
/// An object of a TMX object group: its attributes (name, type, x, y, width, ...) and its custom
/// properties, together; a polyline object also has its line's attributes ("points"), and an
/// ellipse object is marked as one.
/// </summary>
public class TMXObjectGroupObject
{
	public Dictionary<string, object> properties = new Dictionary<string, object>();
	public bool isPolyline;
	public Dictionary<string, object> polylineProperties = new Dictionary<string, object>();
	public bool isElipse;
}
