using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A tile set of a TMX map: its attributes and properties (name, firstgid, ...) and its
/// &lt;tileoffset&gt; (x, y), or a null offset when it has none.
/// </summary>
public class TMXTileSet
{
	public Dictionary<string, object> properties = new Dictionary<string, object>();
	public Dictionary<string, object> offset;
	public int firstGid;

	public TMXTileSet(XmlElement element)
	{
		TMXObject.ReadProperties(element, properties);
		firstGid = element.HasAttribute("firstgid") ? int.Parse(element.GetAttribute("firstgid")) : 1;
		XmlElement tileOffset = element["tileoffset"];
		if (tileOffset != null)
		{
			offset = new Dictionary<string, object>();
			TMXObject.ReadProperties(tileOffset, offset);
		}
	}
}
