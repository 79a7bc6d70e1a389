/*
 * Fades and sizes tk2d sprites and text meshes. The IEnumerator methods must be run with
 * StartCoroutine and change alpha across frames; the others set it at once. Text helpers also
 * update a "shadow" or "NP-shadow" child, found by GetChildGameObjectByName, and call Commit so
 * tk2d rebuilds the mesh.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

public class tk2dSpriteUtils
{
	/// <summary>
	/// Steps alpha on a 0–255 integer scale by (int)(255 / fadeIntervals). With the default of 5
	/// the step is 51, so fading from 0 to 255 writes 0, 51, 102, 153, 204, 255, waiting fadeTime /
	/// 5 times Time.timeScale between steps. A fadeTime of 0 or less skips the steps.
	/// </summary>
	public static IEnumerator Fade(tk2dSprite sprite, float targetAlpha, float fadeTime, float fadeIntervals = 5f, Action callback = null)
	{
		Color origColor = sprite.color;
		yield return null;

		if (fadeTime > 0f)
		{
			int i = (int)(origColor.a * 255f);
			if (i < targetAlpha)
			{
				while (i <= targetAlpha)
				{
					sprite.color = new Color(origColor.r, origColor.g, origColor.b, Mathf.Min(i, 255f) / 255f);
					// With Time.timeScale at 0 nothing is yielded, so all steps run in the same
					// frame.
					if (Time.timeScale > 0f)
						yield return new WaitForSeconds(fadeTime / fadeIntervals * Time.timeScale);
					i += (int)(255f / fadeIntervals);
				}
			}
			else if (i > targetAlpha)
			{
				while (i >= targetAlpha)
				{
					sprite.color = new Color(origColor.r, origColor.g, origColor.b, Mathf.Max(i, targetAlpha) / 255f);
					if (Time.timeScale > 0f)
						yield return new WaitForSeconds(fadeTime / fadeIntervals * Time.timeScale);
					i -= (int)(255f / fadeIntervals);
				}
			}
		}

		// This is reached whether or not any steps ran, so targetAlpha is written before the
		// callback fires.
		sprite.color = new Color(origColor.r, origColor.g, origColor.b, targetAlpha);
		if (callback != null)
			callback();
	}

	public static void AlphaTo(tk2dBaseSprite target, float targetAlpha)
	{
		target.color = new Color(target.color.r, target.color.g, target.color.b, targetAlpha);
	}

	public static void AlphaTo(tk2dTextMesh target, float alpha)
	{
		GameObject shadow = GetChildGameObjectByName(target.gameObject, "shadow");
		tk2dTextMesh shadowMesh = null;
		if (shadow != null)
		{
			shadowMesh = shadow.GetComponent<tk2dTextMesh>();
			shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, alpha);
			shadowMesh.Commit();
		}
		target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);
		target.Commit();
	}

	/// <summary>
	/// Lerps by timer / duration; for example, going from 1 to 0 over 0.5 s gives 0.5 at 0.25 s. A
	/// duration of 0 or less skips the loop and sets the target at once.
	/// </summary>
	public static IEnumerator AlphaTweenTo(tk2dBaseSprite target, float alpha, float duration)
	{
		float timer = 0f;
		float startAlpha = target.color.a;
		yield return null;

		// Unity's destroyed-object check ends the tween if the sprite is destroyed while it runs.
		while (timer < duration && target != null)
		{
			target.color = new Color(target.color.r, target.color.g, target.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
			timer += Time.deltaTime;
			yield return null;
		}

		if (target != null)
			target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);
	}

	/// <summary>
	/// The shadow lerps from the main text's starting alpha, not from its own. This overload has no
	/// destroyed check, and each step waits for the end of the frame.
	/// </summary>
	public static IEnumerator AlphaTweenTo(tk2dTextMesh target, float alpha, float duration)
	{
		float timer = 0f;
		float startAlpha = target.color.a;
		GameObject shadow = GetChildGameObjectByName(target.gameObject, "shadow");
		tk2dTextMesh shadowMesh = null;
		if (shadow != null)
			shadowMesh = shadow.GetComponent<tk2dTextMesh>();

		while (timer < duration)
		{
			target.color = new Color(target.color.r, target.color.g, target.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
			target.Commit();
			if (shadowMesh != null)
			{
				shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
				shadowMesh.Commit();
			}
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);
		target.Commit();
		if (shadowMesh != null)
		{
			shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, alpha);
			shadowMesh.Commit();
		}
	}

	/// <summary>
	/// Fades the material's _Alpha float instead of the vertex colour; Renderer.material gives this
	/// renderer its own material instance. The shadow still fades by colour, starting from the
	/// shader's value.
	/// </summary>
	public static IEnumerator ShaderBasedAlphaTweenTo(tk2dTextMesh coopBlackText, float alpha, float duration)
	{
		float timer = 0f;
		float startAlpha = coopBlackText.gameObject.GetComponent<Renderer>().material.GetFloat("_Alpha");
		GameObject shadow = GetChildGameObjectByName(coopBlackText.gameObject, "shadow");
		tk2dTextMesh shadowMesh = null;
		if (shadow != null)
			shadowMesh = shadow.GetComponent<tk2dTextMesh>();

		while (timer < duration)
		{
			coopBlackText.gameObject.GetComponent<Renderer>().material.SetFloat("_Alpha", Mathf.Lerp(startAlpha, alpha, timer / duration));
			if (shadowMesh != null)
			{
				shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, Mathf.Lerp(startAlpha, alpha, timer / duration));
				shadowMesh.Commit();
			}
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		coopBlackText.gameObject.GetComponent<Renderer>().material.SetFloat("_Alpha", alpha);
	}

	public static void SetTextAlpha(tk2dTextMesh text, float alpha)
	{
		GameObject shadow = GetChildGameObjectByName(text.gameObject, "shadow");
		tk2dTextMesh shadowMesh = null;
		if (shadow != null)
			shadowMesh = shadow.GetComponent<tk2dTextMesh>();

		if (shadowMesh != null)
		{
			shadowMesh.color = new Color(shadowMesh.color.r, shadowMesh.color.g, shadowMesh.color.b, alpha);
			shadowMesh.Commit();
		}
		text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
	}

	/// <summary>
	/// Takes the largest width and the largest height among all tk2dBaseSprite components in the
	/// object and its children, separately, so sprites of 2×1 and 1×3 give 2×3. The result is
	/// centred on the origin with a depth of 1; no sprites yields default(Bounds).
	/// </summary>
	public static Bounds Gettk2dBounds(GameObject objectToSize)
	{
		tk2dBaseSprite[] sprites = objectToSize.GetComponentsInChildren<tk2dBaseSprite>();
		if (sprites.Length == 0)
		{
			Trace.TraceError("tk2dSpriteUtils::Gettk2dBounds() - Trying to get the bounds of a game object with no tk2dBaseSprite components!");
			return default(Bounds);
		}

		float maxWidth = 0f;
		float maxHeight = 0f;
		for (int i = 0; i < sprites.Length; i++)
		{
			// Sliced sprites report their size through dimensions; other sprites report it through
			// GetBounds.
			tk2dSlicedSprite slicedSprite = sprites[i] as tk2dSlicedSprite;
			if (slicedSprite != null)
			{
				Vector2 dimensions = slicedSprite.dimensions;
				if (dimensions.x > maxWidth)
					maxWidth = dimensions.x;
				if (dimensions.y > maxHeight)
					maxHeight = dimensions.y;
			}
			else
			{
				Bounds bounds = sprites[i].GetBounds();
				if (bounds.size.x > maxWidth)
					maxWidth = bounds.size.x;
				if (bounds.size.y > maxHeight)
					maxHeight = bounds.size.y;
			}
		}

		return new Bounds(Vector3.zero, new Vector3(maxWidth, maxHeight, 1f));
	}

	/// <summary>
	/// Searches direct children by name, then by "NP-" plus the name, so "shadow" also finds
	/// "NP-shadow". Returns null if neither exists or if the parent is null.
	/// </summary>
	public static GameObject GetChildGameObjectByName(GameObject objectToSearch, string childName)
	{
		if (objectToSearch == null)
		{
			Trace.TraceError("Can't get child gameobject, parent object is NULL!");
			return null;
		}

		GameObject child = null;
		Transform childTransform = objectToSearch.transform.FindChild(childName);
		if (childTransform != null)
			child = childTransform.gameObject;

		if (child == null)
		{
			childTransform = objectToSearch.transform.FindChild("NP-" + childName);
			if (childTransform != null)
				child = childTransform.gameObject;
		}

		return child;
	}
}
