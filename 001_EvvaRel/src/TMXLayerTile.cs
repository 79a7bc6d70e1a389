using UnityEngine;

/// <summary>
/// One tile of a TMX layer: its global id, the tile set it comes from, and its place (x the
/// column, y the row).
/// </summary>
public class TMXLayerTile
{
	public TMXTileSet tileSet;
	public int gid;
	public Vector2 position;

	public TMXLayerTile(TMXTileSet tileSet, int gid, int column, int row)
	{
		this.tileSet = tileSet;
		this.gid = gid;
		position = new Vector2(column, row);
	}
}
