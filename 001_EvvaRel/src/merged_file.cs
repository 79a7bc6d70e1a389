using System;
using UnityEngine;

/// <summary>
/// Used for auto-sacling of sprites in the case a spritesheet has different scales deppending
/// on the resolution being used, to make them all uniform sizes on the sprite themselves
/// </summary>
public class tk2dTexelAutoScale : MonoBehaviour 
{	
	/// <summary>
	/// Runs once on Awake. Enabling it again or adding it twice would divide by the texel size
	/// again.
	/// </summary>
	void Awake()
	{
		// if there is a sliced sprite, scale it uniformly based on the texel size
		tk2dSlicedSprite slicedSprite = gameObject.GetComponent<tk2dSlicedSprite>();
		if(slicedSprite != null)
		{
			Vector2 textelSize = slicedSprite.GetCurrentSpriteDef().texelSize;
			// A texel size of 0 on either axis would give infinite dimensions.
			slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x / textelSize.x, slicedSprite.dimensions.y / textelSize.y);
		}
		// if not, try to scale a tiled sprite
		else
		{
			tk2dTiledSprite tiledSprite = gameObject.GetComponent<tk2dTiledSprite>();
			if(tiledSprite != null)
			{
				Vector2 textelSize = tiledSprite.GetCurrentSpriteDef().texelSize;
				tiledSprite.scale = new Vector2(tiledSprite.scale.x / textelSize.x, tiledSprite.scale.y / textelSize.y);
			}
			// try to scale a base sprite
			else
			{
				tk2dBaseSprite baseSprite = gameObject.GetComponent<tk2dBaseSprite>();
				if(baseSprite != null)
				{
					Vector2 textelSize = baseSprite.GetCurrentSpriteDef().texelSize;
					baseSprite.scale = new Vector3(baseSprite.scale.x / textelSize.x, baseSprite.scale.y / textelSize.y, baseSprite.scale.z);
				}
			}
		}		
	}
}

/// <summary>
/// Utility class for handling some of the text operations and resizing for tk2dTextMesh
/// </summary>
public class tk2dTextMeshUtils
{
	/// <summary>
	/// Sets the text of the passed tk2dTextMesh object, and also the childen shadow, if any.
	/// </summary>
	/// <param name="textMesh">tk2dTextMesh object to change the text of.</param>
	/// <param name="text">Text to set the tk2dTextMesh object to.</param>
	/// <returns>void</returns>
	public static void SetText(tk2dTextMesh textMesh, string text)
	{
		if(null != textMesh)
		{
			if(text != null)
			{
				// Returning early skips the shadow as well, so a shadow that has drifted out of
				// sync stays that way.
				if(textMesh.text == text)
				{
					return;
				}
				
				// maxChars is set to the exact length so the mesh holds the whole string.
				textMesh.maxChars = text.Length;
				textMesh.text = text;
				textMesh.Commit();
				
				GameObject shadowGO = GameObjectUtils.GetChildGameObjectByName(textMesh.gameObject, "shadow");
				
				if(shadowGO == null)
				{	// workaround to support mixed usage of "shadow" and "Shadow" for mesh object names
					shadowGO = GameObjectUtils.GetChildGameObjectByName(textMesh.gameObject, "Shadow");
				}
				
				if(null != shadowGO)
				{
					tk2dTextMesh shadow = shadowGO.GetComponent<tk2dTextMesh>();
					shadow.maxChars = text.Length;
					shadow.text = text;
					shadow.Commit();
				}
			}
			else
			{
				PSLog.LogError("Trying to set text to NULL for textMesh[" + textMesh.name + "]");
			}
		}
		else
		{
			PSLog.LogError("Passed tk2dTextMesh was null!");
		}
	}
	
	/// <summary>
	/// Reduces the amount of text in the tk2dTextMesh object to fit into the bounds passsed.
	/// </summary>
	public static void SetTextInBounds(tk2dTextMesh textMesh, string text, Vector2 textSize)
	{
		if(null != textMesh)
		{
			if(text != null)
			{
				string resultText = text;
				bool truncated = false;
				SetText(textMesh, resultText);
				
				// check to see if the string is too long and truncate it if needed
				BoxCollider2D coll = textMesh.gameObject.AddComponent<BoxCollider2D>();
				// Drops one character per pass. An empty string that still overflows would throw
				// in Substring.
				while(coll.size.x > textSize.x || coll.size.y > textSize.y)
				{
					truncated = true;
					resultText = resultText.Substring(0, resultText.Length-1);
					UnityEngine.Object.DestroyImmediate(coll);
					SetText(textMesh, resultText);
					coll = textMesh.gameObject.AddComponent<BoxCollider2D>();
				}
				UnityEngine.Object.DestroyImmediate(coll);
				
				if(truncated)
				{
					// Replaces the last two kept characters with "...", so "Hello" cut to "Hel"
					// becomes "H...". With fewer than 2 characters left, Substring throws.
					resultText = resultText.Substring(0, resultText.Length - 2) + "...";
				}
				
				SetText(textMesh, resultText);
			}
			else
			{
				PSLog.LogError("Trying to set text to NULL for textMesh[" + textMesh.name + "]");
			}
		}
		else
		{
			PSLog.LogError("Passed tk2dTextMesh was null!");
		}
	}
	
	/// <summary>
	/// Gets the width of the given text based on the current font in the tk2dTextMesh
	/// </summary>
	/// <returns>The text width.</returns>
	/// <param name="textMesh">The Unity Native Text Mesh Object</param>
	/// <param name="tkTextMesh">tk2d Text mesh.</param>
	/// <param name="s">S.</param>
	public static float GetTextWidth(TextMesh textMesh, tk2dTextMesh tkTextMesh, string s)
	{
		// When textMesh is non-null it is used and its text is overwritten. Callers must set it
		// again afterwards.
		char[] chars = s.ToCharArray();
		float res = 0;
		char c;
	
		Renderer renderer = null;
	
		float charWidth;
		float spaceWidth;
		if (textMesh != null) {
			renderer = textMesh.GetComponent<Renderer>();
			textMesh.text = "a";
			charWidth = renderer.bounds.size.x;
			textMesh.text = "a a";
			// Space width is the width of "a a" minus two "a"s, so any spacing between glyphs is
			// counted in the space.
			spaceWidth = renderer.bounds.size.x - 2 * charWidth;
		} else {
			charWidth = tkTextMesh.GetEstimatedMeshBoundsForString("a").size.x;
			spaceWidth = tkTextMesh.GetEstimatedMeshBoundsForString("a a").size.x - 2 * charWidth;
		}
	
		for (int i = 0; i < chars.Length; i++)
		{
			c = chars[i];
			if (c == ' ') {
				res += spaceWidth;
			}
			else {
				if (textMesh != null)
				{	
					textMesh.text = "" + c;
					charWidth = renderer.bounds.size.x;
				} else {
					charWidth = tkTextMesh.GetEstimatedMeshBoundsForString("" + c).size.x;
				}
				
				// Glyph widths are summed one by one, so kerning and spacing between glyphs are
				// not counted.
				res += charWidth;
			}
		}
	
		return res;
	}	
	
	/// <summary>
	/// Wrapper to set color on tk2dTextMesh object only if color changes
	/// </summary>
	/// <returns>void</returns>
	/// <param name="textMesh">tk2dTextMesh object</param>
	/// <param name="color">RGB color</param>
	public static void SetColor(tk2dTextMesh textMesh, Color color)
	{
		if(null != textMesh)
		{
			// Skipping an unchanged colour avoids rebuilding the mesh.
			if(textMesh.color == color)
			{
				return;
			}
			
			textMesh.color = color;
			textMesh.Commit();
		}
		else
		{
			PSLog.LogError("Passed tk2dTextMesh was null!");
		}
	}
}
