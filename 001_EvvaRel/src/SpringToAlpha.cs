/*
 * Springs a sprite's alpha, carried in the x component. The tracked value starts at 0 rather than
 * being read from the sprite.
 */
using UnityEngine;

public class SpringToAlpha : SpringTo 
{
	public tk2dSprite sprite;
	private Vector3 alphaVector = new Vector3(0, 0, 0);

    protected override Vector3 GetCurrentValue()
	{
		return alphaVector;
	}
	
	protected override void SetCurrentValue(Vector3 v)
	{
		alphaVector.x = v.x;
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, v.x);
	}
}
