/*
 * Shows and hides strip tiles, building each tile's object from a prefab the first time it is
 * shown. A tile that already has an object is only reactivated. Otherwise ShowTile instantiates
 * the prefab under the tile's parent, places it, names it, sets its tk2d sprite by name and adds
 * the tile to the pool list. HideTile only deactivates the object, so it is reused rather than
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics; 

public class StripTilePool
{
    public GameObject tilePrefab;
    public int poolSize = 200;
    public List<StripTile> pool = new List<StripTile>();
	/// <summary>
	/// Returns true only when this call created a new object; reactivating an existing one or
	/// deferring through skipCreationThisFrame returns false.
	/// </summary>
	public bool ShowTile( StripTile tile, bool skipCreationThisFrame = false )
    {
        if(tile.gameObject != null)
        {
            tile.gameObject.SetActive(true);
			return false;
        }

        if( !skipCreationThisFrame )
        {
            GameObject tileGO = null;
            if( tileGO == null )
            {
                tileGO = GameObject.Instantiate(tilePrefab, Vector3.zero, Quaternion.identity);
            }

            tileGO.SetActive(true);


            tileGO.transform.parent = tile.parent;
            tileGO.transform.localPosition = tile.tilePosition;
            tileGO.transform.localScale = Vector3.one;
            tileGO.gameObject.name = tile.spriteId;

            tk2dSprite tileSprite = tileGO.GetComponent<tk2dSprite>();

            if( tileSprite != null )
            {
                tileSprite.spriteId = tileSprite.GetSpriteIdByName(tile.spriteId);
            }
            else
            {
                Trace.TraceError("Unable to locate tk2dSprite reference on strip default prefab!");
            }

            tile.gameObject = tileGO;
            pool.Add(tile);
			return true;
        }
		return false;
    }
    
    public void HideTile( StripTile tile )
    {
        if( tile.gameObject != null )
        {
            tile.gameObject.SetActive(false);
        }
    }
}
