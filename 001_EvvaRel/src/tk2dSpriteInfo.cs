using UnityEngine;

public class tk2dSpriteInfo : MonoBehaviour 
{
	/// <summary>
	/// Attempts to determine the bounds of the associated sprite.
	/// </summary>
	/// <returns>Vector of sprite width, height, depth.</returns>
	public Vector3 getBounds()
	{
		tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
		
		if(sprite != null)
		{
			Vector3 spriteBounds = sprite.GetBounds().size;
			
			Transform current = gameObject.transform;
			// Multiplies local scales up to the root instead of using lossyScale. Rotation is
			// ignored, so the result holds only for unrotated parents.
			spriteBounds = new Vector3(spriteBounds.x * current.localScale.x, spriteBounds.y * current.localScale.y, spriteBounds.z * current.localScale.z);

			while (current.parent!=null)
			{
				spriteBounds = new Vector3(spriteBounds.x * current.parent.localScale.x, spriteBounds.y * current.parent.localScale.y, spriteBounds.z * current.parent.localScale.z);
				current = current.parent;	
			}

			return spriteBounds;
		}
		else
		{
			// Objects with no tk2dBaseSprite report zero size rather than failing.
			return Vector3.zero;
		}
	}
}
