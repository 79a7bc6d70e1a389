/*
 * Extension and helper methods for tk2d sprites and text meshes. They include coroutines that step
 * or tween alpha over time and immediate alpha setters that also update a child named "shadow"
 * when one exists. A bounds helper takes the largest width and height among a GameObject's
 * sprites. The coroutines only run when the caller starts them, for example with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Utility class for helping with sprite operations.
/// </summary>
public static class tk2dSpriteUtils
{
	/// <summary>
	/// Steps alpha on a 0–255 integer scale instead of interpolating. With the default
	/// fadeIntervals of 5, each step moves by (int)(255/5) = 51 and waits fadeTime/5 seconds scaled
	/// by Time.timeScale. When timeScale is 0 no wait is yielded, so the loop completes within one
	/// frame. The final assignment then sets alpha to targetAlpha before the optional callback
	/// runs.
	/// </summary>
	public static IEnumerator Fade(this tk2dSprite sprite, float targetAlpha, float fadeTime, float fadeIntervals = 5f, Action callback = null)
	{
		Color origColor = sprite.color;

		// Delays the first change by one frame after the coroutine starts.
		yield return null;

		// A fadeTime of 0 or less skips the stepping and jumps straight to targetAlpha.
		if(fadeTime > 0f)
		{
			int alphaTemp = (int)(origColor.a * 0xff);

			if(alphaTemp < targetAlpha)
			{
				while (alphaTemp <= targetAlpha)
				{
					sprite.color = new Color(origColor.r, origColor.g, origColor.b, Mathf.Min((float)alphaTemp, 0xff) / 0xff);

					if (Time.timeScale > 0f)
					{
						yield return new WaitForSeconds(fadeTime / fadeIntervals * Time.timeScale);
					}

					alphaTemp += (int)(0xff / fadeIntervals);
				}
			}
			else if (alphaTemp > targetAlpha)
			{
				while (alphaTemp >= targetAlpha)
				{
					sprite.color = new Color(origColor.r, origColor.g, origColor.b, Mathf.Max(alphaTemp, targetAlpha) / 0xff);

					if (Time.timeScale > 0f)
					{
						yield return new WaitForSeconds(fadeTime / fadeIntervals * Time.timeScale);
					}

					alphaTemp -= (int)(0xff / fadeIntervals);
				}
			}
		}

		sprite.color = new Color(origColor.r, origColor.g, origColor.b, targetAlpha);

		if (callback != null)
		{
			callback();
		}
	}

    public static void AlphaTo(this tk2dBaseSprite target, float targetAlpha)
	{
		target.color = new Color(target.color.r, target.color.g, target.color.b, targetAlpha);
	}
	
	public static void AlphaTo(this tk2dTextMesh target, float alpha)
	{
		// Only a child named exactly "shadow" is matched here, whereas tk2dTextMeshUtils.SetText
		// also tries "Shadow".
		GameObject shadow = GameObjectUtils.GetChildGameObjectByName(target.gameObject, "shadow");
		tk2dTextMesh shadowMesh = null;

		if(shadow != null)
		{
			shadowMesh = shadow.GetComponent<tk2dTextMesh>();
			shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, alpha);
			shadowMesh.Commit();
		}
			
        target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);		
		target.Commit();
    }

    /// <summary>
    /// Linearly tweens alpha from its value at call time to the target over duration, advancing the
    /// timer by TimeManager's delta time after a one-frame delay. The loop ends early if the sprite
    /// is destroyed, and the end value is set exactly only if the sprite still exists. A duration
    /// of 0 or less skips the loop.
    /// </summary>
    public static IEnumerator AlphaTweenTo(this tk2dBaseSprite target, float alpha, float duration)
	{
		float timer = 0f;
		float startAlpha = target.color.a;
		yield return null;
		
        while(timer < duration && target != null)
        {
			target.color = new Color(target.color.r, target.color.g, target.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
			timer += TimeManager.GetInstance().DeltaTime;
			yield return null;
        }

		if(target != null)
		{
	    	target.color = new Color (target.color.r, target.color.g, target.color.b, alpha);
		}
    }
	
	public static IEnumerator AlphaTweenTo(this tk2dTextMesh target, float alpha, float duration)
	{
		float timer = 0f;
		float startAlpha = target.color.a;
		GameObject shadow = GameObjectUtils.GetChildGameObjectByName(target.gameObject, "shadow");
		tk2dTextMesh shadowMesh = null;

		if(shadow != null)
		{
			shadowMesh = shadow.GetComponent<tk2dTextMesh>();
		}

		// The shadow is tweened from the main text's starting alpha rather than its own, so both
		// carry the same alpha each frame.
		while(timer < duration)
		{
			target.color = new Color(target.color.r, target.color.g, target.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
			target.Commit();

			if(shadowMesh != null)
			{
				shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
				shadowMesh.Commit();
			}

			timer += Time.deltaTime;
			// Uses Unity's Time.deltaTime and resumes at the end of each frame.
			yield return new WaitForEndOfFrame();
		}		

		target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);
		target.Commit();

		if(shadowMesh != null)
		{
			shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, alpha);
			shadowMesh.Commit();
		}
    }
	
	// used for faking dynamically created text objects
	public static IEnumerator ShaderBasedAlphaTweenTo(this tk2dTextMesh coopBlackText, float alpha, float duration)
	{
		float timer = 0f;
		// Fades through the material's "_Alpha" float rather than vertex color, reading its start
		// value from there. The shadow child still fades by color, starting from that material
		// alpha.
		float startAlpha = coopBlackText.gameObject.GetComponent<Renderer>().material.GetFloat("_Alpha");
		GameObject shadow = GameObjectUtils.GetChildGameObjectByName(coopBlackText.gameObject, "shadow");
		tk2dTextMesh shadowMesh = null;

		if(shadow != null)
		{
			shadowMesh = shadow.GetComponent<tk2dTextMesh>();
		}

		while(timer < duration)
		{
			coopBlackText.gameObject.GetComponent<Renderer>().material.SetFloat("_Alpha",Mathf.Lerp(startAlpha, alpha, timer / duration));

			if(shadowMesh != null)
			{
				shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
				shadowMesh.Commit();
			}

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}		
		
		coopBlackText.gameObject.GetComponent<Renderer>().material.SetFloat("_Alpha", alpha);
    }

    public static void SetTextAlpha(this tk2dTextMesh text, float alpha)
	{
		GameObject shadow = GameObjectUtils.GetChildGameObjectByName(text.gameObject, "shadow");
		tk2dTextMesh shadowMesh = null;

		if(shadow != null)
		{
			shadowMesh = shadow.GetComponent<tk2dTextMesh>();
		}

		if(shadowMesh != null)
		{
			shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, alpha);
			shadowMesh.Commit();
		}

		text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
    }
	
	/// <summary>
	/// Retrieves the bounds of the largest tk2dSprite attached to the GameObject, using the depth/z value of 1f.
	/// </summary>
	/// <returns>The tk2d bounds.</returns>
	/// <param name="objectToSize">GameObject to get the sprite bounds from.</param>
	public static Bounds Gettk2dBounds(GameObject objectToSize)
	{
		// GetComponentsInChildren also returns components on objectToSize itself, and by default
		// only active ones.
		tk2dBaseSprite[] allSprites = objectToSize.GetComponentsInChildren<tk2dBaseSprite>();
		
		if(allSprites.Length == 0)
		{
			PSLog.LogError("tk2dSpriteUtils::Gettk2dBounds() - Trying to get the bounds of a game object with no tk2dBaseSprite components!");
			return new Bounds();
		}		
		
		// Width and height are maxed independently, so they can come from different sprites:
		// sprites of 10x40 and 30x5 give 30x40. Starting at 0 means negative sizes never count.
		float maxXVal = 0f;
		float maxYVal = 0f;
		
		for(int i = 0; i < allSprites.Length; i++)
		{
			// if it is a sliced sprite, the dimensions need to be used rather tha
			// the calculated bounds from tk2dfor the game object which will wrongy
			// evaluate to 0,0
			if(allSprites[i] is tk2dSlicedSprite)
			{
				Vector2 spriteScale = ((tk2dSlicedSprite)allSprites[i]).dimensions;
				if(spriteScale.x > maxXVal)
				{
					maxXVal = spriteScale.x;
				}
				if(spriteScale.y > maxYVal)
				{
					maxYVal = spriteScale.y;
				}
			}
			else
			{
				Bounds spriteBounds = allSprites[i].GetBounds();
				if(spriteBounds.size.x > maxXVal)
				{
					maxXVal = spriteBounds.size.x;
				}
				if(spriteBounds.size.y > maxYVal)
				{
					maxYVal = spriteBounds.size.y;
				}
			}
		}
		// The result is centered at the origin with depth 1, whatever the sprites' positions.
		return new Bounds(Vector3.zero, new Vector3(maxXVal, maxYVal, 1f));
	}
}
