using System.Collections.Generic;

/// <summary>
/// A tile layer of a TMX map: its attributes and properties, and its non-empty tiles in map order.
/// </summary>
public class TMXLayer
{
	public Dictionary<string, object> properties = new Dictionary<string, object>();
	public List<TMXLayerTile> tiles = new List<TMXLayerTile>();
}
