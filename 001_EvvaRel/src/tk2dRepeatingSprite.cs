/*
 * Tiles copies of a sprite prefab in a grid under this object at Start. Rows stack upward by the
 * sprite's full height. Within a row, each copy is placed so its left bounds edge meets the
 * previous copy's right edge, and each copy is parented after being positioned in world space.
 */
using UnityEngine;

public class tk2dRepeatingSprite : MonoBehaviour {

	public GameObject sprite; 
	public int rows = 1; 	// -1 for auto computing to fill whatever size this object is
	public int columns = 1; // -1 for auto computing 
	
	void Start() {
		CreateRepeatingSprite();
	}
	
	tk2dBaseSprite CreateSprite() {
		GameObject go = Object.Instantiate( sprite );
		return go.GetComponent<tk2dBaseSprite>();
	}
	
	void CreateRepeatingSprite() {
		tk2dBaseSprite newSprite = null, prevSprite = null;
		int rowsToUse = rows; int columnsToUse = columns;
		if ( rows == -1 || columns == -1 ) {
			newSprite = CreateSprite();
			var screenBounds = CameraUtils.GetScaledResolution();
			
			if ( rows == -1 ) {
				// A count of -1 becomes the screen size divided by one sprite's size, rounded. For
				// example, a 1024-wide screen and a 200-wide sprite give 5 columns. The measuring
				// copy is destroyed afterward.
				rowsToUse = (int) Mathf.Round( screenBounds.y / (newSprite.GetBounds().extents.y * 2) );
			}
			if ( columns == -1 ) {
				columnsToUse = (int) Mathf.Round( screenBounds.x / (newSprite.GetBounds().extents.x * 2) );
			}
			
			Object.Destroy( newSprite.gameObject );
			
		}
		for ( int r = 0; r < rowsToUse; r ++ ) {
			
			// The <= bound makes columnsToUse + 1 copies per row, which is 6 in that example.
			for ( int c = 0; c <= columnsToUse; c ++ ) {
				newSprite = CreateSprite();
				if ( prevSprite != null ) {
			//right delta + left delta, 0 , 0
					newSprite.transform.position = prevSprite.transform.position + new Vector3( (prevSprite.GetBounds().extents.x + prevSprite.GetBounds().center.x) + newSprite.GetBounds().extents.x - newSprite.GetBounds().center.x, 0, 0 );
				}
				else {
					newSprite.transform.position = transform.position + new Vector3( 0, (newSprite.GetBounds().extents.y*2) * r, 0 );
				}
				newSprite.transform.parent = transform;
				prevSprite = newSprite;
			}
			prevSprite = null;
		}
	}
}
