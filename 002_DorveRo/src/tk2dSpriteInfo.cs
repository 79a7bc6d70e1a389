using UnityEngine;

/**
 * This script is meant to be attached to tk2dSprite objects and will represent physical information info the sprites used,
 * such as height, width, etc. Since Tk2D sprite representation can differ quite a bit based on scale, parents, etc, there isn't a precise
 * way to fetch this information from the resources managing Tk2d sprites. Writing get commands to the Tk2d resource library to gather
 * sprite height and width ettc can be prohibitively difficult. Alternatively saving this information into each individual sprite, where
 * it can be fetched by the Sprite's game object can be much faster.
 */

public class tk2dSpriteInfo : MonoBehaviour {
	
	/// <summary>
	/// Scales the sprite's bounds by the local scale of this object and every ancestor, ignoring
	/// rotation: width 2, own scale 0.5, parent scale 3 gives 3.
	/// </summary>
	public Vector3 getBounds(){
		
		tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();

		if(sprite != null) {
			Vector3 bounds = sprite.GetBounds().size;
	        Transform t = gameObject.transform;

	        bounds = new Vector3(bounds.x * t.localScale.x, bounds.y * t.localScale.y, bounds.z * t.localScale.z);
			
	        while(t.parent != null) {
	            bounds = new Vector3(bounds.x * t.parent.localScale.x, bounds.y * t.parent.localScale.y, bounds.z * t.parent.localScale.z);
	            t = t.parent;
	        }
			
			return bounds;
		}
		
		// Zero when no tk2dBaseSprite is attached.
		return Vector3.zero;
	}
	
}
