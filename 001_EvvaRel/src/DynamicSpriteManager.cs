using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorveRo.Network;

/**
 *  Loads textures from asset bundles and creates tk2d sprites from them.
 */
public class DynamicSpriteManager:Manager
{
	private static DynamicSpriteManager instance;

	/// <summary>
	/// Lazily fetches the shared instance through the Manager base class and caches it.
	/// </summary>
	public static new DynamicSpriteManager GetInstance()
	{
		if(instance == null)
		{
			GetInstance<DynamicSpriteManager>( ref instance );
		}
	
		return instance;
	}
	
	private IEnumerator coLoadTextureFromAssetBundle( string bundleName, string texturePath, Action<Texture2D> loadedCallback )
	{
		yield return AssetBundleManager.GetAssetFromBundle<Texture2D>( bundleName, texturePath, (texture) =>
		                                                              {
			loadedCallback( texture );
		} );
	}
	
	private IEnumerator coLoadTexturesFromAssetBundle( string bundleName, List<string> texturePaths, Action<List<Texture2D>> loadedCallback )
	{
		yield return AssetBundleManager.GetAssetsFromBundle<Texture2D>( bundleName, texturePaths, (textures)=>
		                                                               {
			loadedCallback( textures );
		} );
	}
	
	// Loads a list of textures from the given asset bundle.
	public void LoadTexturesFromAssetBundle( string bundleName, List<string> texturePaths, Action<List<Texture2D>> loadedCallback )
	{
		StartCoroutine( coLoadTexturesFromAssetBundle( bundleName, texturePaths, loadedCallback ) );
	}

	// Load done asynchronously from the asset bundle.
	public void LoadTextureFromAssetBundle( string bundleName, string texturePath, Action<Texture2D> loadedCallback )
	{
		StartCoroutine( coLoadTextureFromAssetBundle( bundleName, texturePath, loadedCallback ) );
	}
	
	// Create a tk2dSprite from a texture and return it.  This sprite is unassociated with any other GameObject
	// and will need to be managed closely.  You can use the DestroySprite static method to destroy tk2dSprites.
	// This will also create the tk2dSpriteCollection associated with the tk2dSprite, but if will set the collection
	// to be a child of the transform attached to the DynamicSpriteManager, so those should be destroyed in Unity's update
	// loop when this object is cleaned up as it is not anticipated this will need to be done manually.
	public tk2dSprite CreateSpriteFromTexture( Texture2D texture )
	{
		tk2dSprite newSprite = null;
		if( texture != null )
		{
			// Uses the whole texture with the anchor at its centre, e.g. a 256x128 texture anchors
			// at (128, 64).
			Rect region = new Rect(0, 0, texture.width, texture.height);
			Vector2 anchor = new Vector2(region.width * 0.5f, region.height * 0.5f);
			newSprite = CreateSpriteFromTexture( texture, region, anchor );
		}
		return newSprite;
	}
	
	public tk2dSprite CreateSpriteFromTexture( Texture2D texture, Rect region, Vector2 anchor )
	{
		tk2dSprite newSprite = null;
        if (texture != null)
        {
            GameObject spriteObject = tk2dSprite.CreateFromTexture(texture, tk2dSpriteCollectionSize.ForTk2dCamera(), region, anchor );
			if( spriteObject != null )
			{
				newSprite = spriteObject.GetComponent<tk2dSprite>();
				// The generated collection is parented under this manager so it is destroyed along
				// with the manager.
				newSprite.Collection.transform.parent = this.gameObject.transform;
			}
		}
		return newSprite;
	}
	
	// Creates a sprite as a child of the given transform, first creating it from the given Texture2D and giving it the name.
	// It will also adjust its scale back to 1 and also position it in parent space at the given vector.
	public tk2dSprite CreateSpriteFromTexture( string spriteName, Texture2D texture, Transform parent, Vector3 localPosition, Action<tk2dSprite> loadedCallback )
	{
		tk2dSprite newSprite = null;
        if (texture != null)
        {
            newSprite = this.CreateSpriteFromTexture(texture);
            if (newSprite != null)
            {
                if (spriteName != null) newSprite.gameObject.name = spriteName;
                if (parent != null)
                {
                    newSprite.transform.parent = parent;
                    newSprite.transform.localScale = Vector3.one;
                    newSprite.transform.localPosition = localPosition;
                }
            }
        }

        // The callback always runs, receiving null when the texture was null or no sprite could be
        // made.
        if (loadedCallback != null)
        {
            loadedCallback(newSprite);
        }
        return newSprite;
	}
	
	// Creates a sprite from texture within an assetbundle, then follows the same procedures as CreateSpriteFromTexture.
	public void CreateSpriteFromTextureInBundle( string bundleName, string spriteName, string texturePath, Transform parent, Vector3 localPosition, Action<tk2dSprite> loadedCallback )
	{
		LoadTextureFromAssetBundle( bundleName, texturePath, (texture) =>
		                           {
			this.CreateSpriteFromTexture( spriteName, texture, parent, localPosition, loadedCallback );
		});
	}
	
	/// <summary>
	/// The four lists are read by the same index, so names, parents and positions must be at least
	/// as long as textures; a null texture leaves a null in its slot so indices stay aligned.
	/// </summary>
	public void CreateSpritesFromTextures( List<string> spriteNames,
	                                      List<Texture2D> textures,
	                                      List<Transform> parents,
	                                      List<Vector3> localPositions, Action<List<tk2dSprite>> loadedCallback )
	{
		List<tk2dSprite> newSprites = null;
        if (textures != null)
        {
            newSprites = new List<tk2dSprite>();
            for (int i = 0; i < textures.Count; ++i)
            {
				if(textures[ i ] == null)
				{
					newSprites.Add(null);
					continue;
				}

                tk2dSprite newSprite = this.CreateSpriteFromTexture(textures[i]);
                newSprites.Add(newSprite);
                if (newSprite != null)
                {
                    if (spriteNames[i] != null) newSprite.gameObject.name = spriteNames[i];
                    // Scale and rotation are reset after reparenting so the sprite does not take
                    // on leftover transforms under its new parent.
                    if (parents[i] != null)
                    {
                        newSprite.transform.parent = parents[i];
                        newSprite.transform.localScale = Vector3.one;
                        newSprite.transform.localPosition = localPositions[i];
						newSprite.transform.localEulerAngles = Vector3.zero;
					}
                }
            }
        }

        // Gets null when textures is null, or otherwise a list the same length as textures.
        if (loadedCallback != null)
        {
            loadedCallback(newSprites);
        }
    }
	
	public void CreateSpritesFromTexturesInBundle( string bundleName,
	                                              List<string> spriteNames,
	                                              List<string> texturePaths,
	                                              List<Transform> parents,
	                                              List<Vector3> localPositions,
	                                              Action<List<tk2dSprite>> loadedCallback )
	{
		LoadTexturesFromAssetBundle( bundleName, texturePaths, (textures) => 
		                            {
			List<tk2dSprite> newSprites = null;
			if( textures != null )
			{
				newSprites = new List<tk2dSprite>();
                for (int i = 0; i < textures.Count; ++i)
                {
					// A requested path that failed to load keeps its slot as null so results line
					// up with the input order.
					if(texturePaths[ i ] != null && textures[ i ] == null )
					{
						newSprites.Add(null);
						continue;
					}
					
					tk2dSprite newSprite = this.CreateSpriteFromTexture( textures[i] );
					newSprites.Add( newSprite );
					if( newSprite != null )
					{
						if( spriteNames[ i ] != null ) newSprite.gameObject.name = spriteNames[ i ];
						if( parents[ i ] != null )
						{
							newSprite.transform.parent = parents[ i ];
							newSprite.transform.localScale = Vector3.one;
							newSprite.transform.localPosition = localPositions[ i ];
							newSprite.transform.localEulerAngles = Vector3.zero;
						}
					}
				}
			}

			if( loadedCallback != null )
			{
				loadedCallback( newSprites );
			}
		} );
	}
	
	// Destroys the sprite and all associated collections (sprite collections that weren't instantiated in the scene manually.)
	public static void DestroySprite( tk2dSprite sprite )
	{
		if( sprite != null )
		{
			if( sprite.Collection != null )
			{
				GameObject.Destroy( sprite.Collection.gameObject );
			}
			GameObject.Destroy( sprite.gameObject );
		}
	}
}
