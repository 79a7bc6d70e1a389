/*
 * Parses a Tiled TMX map from an XML string in the constructor. The root's attributes and custom
 * properties go into properties, and each tileset, layer and objectgroup child becomes an entry of
 * the matching list, in document order. A layer's gids are read as CSV, as base64 (optionally gzip
 * or zlib compressed) or as tile elements. Each gid has its flip flags masked off and is matched
 * to a tile set, and empty cells are dropped. Object groups keep each object's properties and mark
 * polylines and ellipses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

/// <summary>
/// A map in the Tiled (TMX) XML format: the map's attributes and properties, its tile sets, its
/// tile layers (each tile with its tile set and column/row) and its object groups. Attribute
/// and custom property values are kept as strings in one properties dictionary per element.
/// </summary>
public class TMXObject
{
	public Dictionary<string, object> properties = new Dictionary<string, object>();
	public List<TMXTileSet> tileSets = new List<TMXTileSet>();
	public List<TMXLayer> layers = new List<TMXLayer>();
	public List<TMXObjectGroup> objectGroups = new List<TMXObjectGroup>();

	/// <summary>
	/// LoadXml throws on malformed XML, and child elements with other names are ignored. Layers
	/// resolve gids only against the tile sets already read, so a tileset element that comes after
	/// a layer is not used for that layer.
	/// </summary>
	public TMXObject(string tmxData)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(tmxData);
		XmlElement map = doc.DocumentElement;
		ReadProperties(map, properties);

		foreach (XmlNode node in map.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			if (element == null)
			{
				continue;
			}
			switch (element.Name)
			{
			case "tileset":
				tileSets.Add(new TMXTileSet(element));
				break;
			case "layer":
				layers.Add(ReadLayer(element));
				break;
			case "objectgroup":
				objectGroups.Add(ReadObjectGroup(element));
				break;
			}
		}
	}

	/// <summary>
	/// Copies the element's attributes and the name/value pairs of its &lt;properties&gt; child.
	/// </summary>
	public static void ReadProperties(XmlElement element, Dictionary<string, object> into)
	{
		// Attributes are copied first, so a custom property with the same name as an attribute
		// overwrites it. A property without a value attribute takes its inner text.
		foreach (XmlAttribute attribute in element.Attributes)
		{
			into[attribute.Name] = attribute.Value;
		}
		foreach (XmlNode child in element.ChildNodes)
		{
			if (child.Name != "properties")
			{
				continue;
			}
			foreach (XmlNode property in child.ChildNodes)
			{
				XmlElement p = property as XmlElement;
				if (p != null && p.Name == "property" && p.HasAttribute("name"))
				{
					into[p.GetAttribute("name")] = p.HasAttribute("value") ? p.GetAttribute("value") : p.InnerText;
				}
			}
		}
	}

	/// <summary>
	/// The tile set a global tile id belongs to: the one with the largest first id not above it.
	/// </summary>
	public TMXTileSet TileSetForGid(int gid)
	{
		// Example: with sets whose firstGid is 1 and 65, gid 70 maps to the second set and gid 64
		// to the first. A gid below every firstGid gives null, and ReadLayer then drops that tile.
		TMXTileSet found = null;
		foreach (TMXTileSet tileSet in tileSets)
		{
			if (tileSet.firstGid <= gid && (found == null || tileSet.firstGid > found.firstGid))
			{
				found = tileSet;
			}
		}
		return found;
	}

	private TMXLayer ReadLayer(XmlElement element)
	{
		TMXLayer layer = new TMXLayer();
		ReadProperties(element, layer.properties);
		// Throws if the width attribute is missing. Cell i sits at column i % width and row i /
		// width, so i = 7 with width 5 gives column 2, row 1.
		int width = int.Parse(element.GetAttribute("width"));

		XmlElement data = element["data"];
		List<int> gids = data != null ? ReadGids(data) : new List<int>();
		for (int i = 0; i < gids.Count; i++)
		{
			// The top bits of a gid are flip flags.
			int gid = (int)((uint)gids[i] & 0x1FFFFFFF);
			// Gid 0 marks an empty cell. It is skipped, but i still advances, so later tiles keep
			// their positions.
			if (gid == 0)
			{
				continue;
			}
			TMXTileSet tileSet = TileSetForGid(gid);
			if (tileSet != null)
			{
				layer.tiles.Add(new TMXLayerTile(tileSet, gid, i % width, i / width));
			}
		}
		return layer;
	}

	private static List<int> ReadGids(XmlElement data)
	{
		List<int> gids = new List<int>();
		string encoding = data.GetAttribute("encoding");
		if (encoding == "csv")
		{
			foreach (string part in data.InnerText.Split(new[] { ',', '\n', '\r', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// Parsing as uint and then casting lets gids with flag bits set wrap to negative
				// ints. The uint mask in ReadLayer turns them back into tile ids.
				gids.Add((int)uint.Parse(part));
			}
		}
		else if (encoding == "base64")
		{
			byte[] bytes = Convert.FromBase64String(data.InnerText.Trim());
			string compression = data.GetAttribute("compression");
			if (compression == "gzip" || compression == "zlib")
			{
				Stream input = new MemoryStream(bytes);
				Stream unpacked = compression == "gzip" ? (Stream)new GZipStream(input, CompressionMode.Decompress) : new ZLibStream(input, CompressionMode.Decompress);
				MemoryStream output = new MemoryStream();
				unpacked.CopyTo(output);
				bytes = output.ToArray();
			}
			// Each four bytes make one gid, and a trailing remainder of fewer than four bytes is
			// ignored.
			for (int i = 0; i + 3 < bytes.Length; i += 4)
			{
				gids.Add((int)BitConverter.ToUInt32(bytes, i));
			}
		}
		else
		{
			foreach (XmlNode tile in data.ChildNodes)
			{
				XmlElement t = tile as XmlElement;
				if (t != null && t.Name == "tile")
				{
					// A tile element without a gid counts as 0, which keeps the cells after it in
					// place.
					gids.Add(t.HasAttribute("gid") ? (int)uint.Parse(t.GetAttribute("gid")) : 0);
				}
			}
		}
		return gids;
	}

	private static TMXObjectGroup ReadObjectGroup(XmlElement element)
	{
		TMXObjectGroup group = new TMXObjectGroup();
		ReadProperties(element, group.properties);
		foreach (XmlNode node in element.ChildNodes)
		{
			XmlElement o = node as XmlElement;
			if (o != null && o.Name == "object")
			{
				TMXObjectGroupObject tmxObject = new TMXObjectGroupObject();
				ReadProperties(o, tmxObject.properties);
				foreach (XmlNode shape in o.ChildNodes)
				{
					XmlElement e = shape as XmlElement;
					if (e != null && e.Name == "polyline")
					{
						// The polyline's attributes, including its points string, go into
						// polylineProperties. An ellipse only sets its flag.
						tmxObject.isPolyline = true;
						ReadProperties(e, tmxObject.polylineProperties);
					}
					else if (e != null && e.Name == "ellipse")
					{
						tmxObject.isElipse = true;
					}
				}
				group.tmxObjects.Add(tmxObject);
			}
		}
		return group;
	}
}
