/*
 * On Awake, divides a sprite's size by its sprite definition's texel size; for example, dimensions
 * of 2×1 with a texel size of 0.01 become 200×100. Only the first matching sprite type is changed,
 * and the z scale is kept.
 */
using UnityEngine;

public class tk2dTexelAutoScale : MonoBehaviour
{
	private void Awake()
	{
		tk2dSlicedSprite slicedSprite = gameObject.GetComponent<tk2dSlicedSprite>();
		if (slicedSprite != null)
		{
			Vector2 texelSize = slicedSprite.GetCurrentSpriteDef().texelSize;
			slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x / texelSize.x, slicedSprite.dimensions.y / texelSize.y);
			return;
		}

		tk2dTiledSprite tiledSprite = gameObject.GetComponent<tk2dTiledSprite>();
		if (tiledSprite != null)
		{
			Vector2 texelSize = tiledSprite.GetCurrentSpriteDef().texelSize;
			tiledSprite.scale = new Vector2(tiledSprite.scale.x / texelSize.x, tiledSprite.scale.y / texelSize.y);
			return;
		}

		// This is checked last because GetComponent<tk2dBaseSprite> would also return a sliced
		// sprite.
		tk2dBaseSprite baseSprite = gameObject.GetComponent<tk2dBaseSprite>();
		if (baseSprite != null)
		{
			Vector2 texelSize = baseSprite.GetCurrentSpriteDef().texelSize;
			baseSprite.scale = new Vector3(baseSprite.scale.x / texelSize.x, baseSprite.scale.y / texelSize.y, baseSprite.scale.z);
		}
	}
}
