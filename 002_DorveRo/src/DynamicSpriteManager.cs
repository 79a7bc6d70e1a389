/*
 * Builds tk2d sprites at runtime from plain textures and keeps their generated sprite collections
 * under this singleton's transform. The three-argument creator does the real work. The one-texture
 * overload fills in a full-texture region with a centered anchor, and the named and batch versions
 * build on it, then rename, reparent and report the result through a callback. DestroySprite
 * removes both the sprite and its collection object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DorveRo.tk2d;

public class DynamicSpriteManager : Singleton<DynamicSpriteManager, DynamicSpriteManager>
{	
	public static DynamicSpriteManager GetInstance()
	{
		return Instance;
	}
	
	public DynamicSpriteManager ()
	{
		this.name = "DynamicSpriteManager";
	}
	
	public tk2dSprite CreateSpriteFromTexture(Texture2D texture)
	{
		tk2dSprite sprite = null;
		
		if(texture != null)
		{
			Rect region = new Rect(0f, 0f, texture.width, texture.height);
			// The anchor is in pixels from the region's corner, so a 128x64 texture gets (64, 32),
			// its middle.
			Vector2 anchor = new Vector2(region.width * 0.5f, region.height * 0.5f);
			
			sprite = CreateSpriteFromTexture(texture, region, anchor);
		}
		
		return sprite;
	}
	
	public tk2dSprite CreateSpriteFromTexture(Texture2D texture, Rect region, Vector2 anchor)
	{
		tk2dSprite sprite = null;
		
		if (texture != null) 
		{
			GameObject go = tk2dSprite.CreateFromTexture(texture, tk2dSpriteCollectionSize.ForTk2dCamera(), region, anchor);
			if (go != null) 
			{
				sprite = go.GetComponent<tk2dSprite>();
				// This parents the generated collection under the manager, and DestroySprite
				// removes it separately.
				sprite.Collection.transform.parent = this.transform;
			}
		}
		
		return sprite;
	}
	
	/// <summary>
	/// The callback runs synchronously before returning, and it gets null when the texture is null
	/// or creation failed.
	/// </summary>
	public tk2dSprite CreateSpriteFromTexture(string spriteName, Texture2D texture, Transform parent, Vector3 localPosition, System.Action<tk2dSprite> loadedCallback)
	{
		tk2dSprite sprite = null;
		
		if(texture != null)
		{
			sprite = CreateSpriteFromTexture(texture);
						
			if (sprite != null) 
			{
				if(spriteName != null)
				{
					sprite.gameObject.name = spriteName;
				}
				
				if (parent != null)
				{
					sprite.transform.parent = parent;
					// Setting transform.parent keeps world scale, so local scale is reset to one.
					sprite.transform.localScale = Vector3.one;
					sprite.transform.localPosition = localPosition;
				}
			}
		}
		
		if (loadedCallback != null) 
		{
			loadedCallback(sprite);
		}
		
		return sprite;
	}
	
	/// <summary>
	/// spriteNames, parents and localPositions are read at the same index as textures, so each must
	/// have at least textures.Count entries.
	/// </summary>
	public void CreateSpritesFromTextures(List<string> spriteNames, List<Texture2D> textures, List<Transform> parents, List<Vector3> localPositions, Action<List<tk2dSprite>> loadedCallback)
	{
		List<tk2dSprite> sprites = null;
		
		if(textures != null)
		{
			sprites = new List<tk2dSprite>();
			for(int i = 0; i < textures.Count; i++)
			{
				if(textures[i] == null)
				{
					// A null entry keeps the output aligned with the input indices.
					sprites.Add(null);
					continue;
				}
				
				tk2dSprite sprite = CreateSpriteFromTexture(textures[i]);
				sprites.Add(sprite);
				
				if (sprite != null) 
				{
					if(spriteNames[i] != null)
					{
						sprite.gameObject.name = spriteNames[i];
					}
					
					if (parents[i] != null)
					{
						sprite.transform.parent = parents[i];
						sprite.transform.localScale = Vector3.one;
						sprite.transform.localPosition = localPositions[i];
						sprite.transform.localEulerAngles = Vector3.zero;
					}
				}
			}
		}
		
		if (loadedCallback != null) 
		{
			loadedCallback(sprites);
		}
	}
	
	public static void DestroySprite(tk2dSprite sprite)
	{
		if(sprite != null)
		{
			if(sprite.Collection != null)
			{
				GameObject.Destroy(sprite.Collection.gameObject);
			}
			
			GameObject.Destroy(sprite.gameObject);
		}
	}
}
