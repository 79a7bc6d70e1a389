using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Alpha changes and fades for the engine's SpriteRenderer (tk2dSpriteUtils does the same for
/// tk2d sprites). Alphas are 0-1.
/// </summary>
public static class SpriteUtils
{
	public static void AlphaTo(this SpriteRenderer target, float alpha)
	{
		Color c = target.color;
		target.color = new Color(c.r, c.g, c.b, alpha);
	}

	/// <summary>
	/// Moves the alpha to alpha over duration seconds of game time; stops early if the renderer
	/// is destroyed meanwhile.
	/// </summary>
	public static IEnumerator AlphaTweenTo(this SpriteRenderer target, float alpha, float duration)
	{
		float timer = 0f;
		float startAlpha = target.color.a;
		yield return null;

		while (timer < duration && target != null)
		{
			AlphaTo(target, Mathf.Lerp(startAlpha, alpha, timer / duration));
			timer += TimeManager.GetInstance().DeltaTime;
			yield return null;
		}

		if (target != null)
		{
			AlphaTo(target, alpha);
		}
	}

	/// <summary>
	/// Fades to targetAlpha in fadeIntervals equal steps over fadeTime seconds, then calls callback.
	/// </summary>
	public static IEnumerator Fade(SpriteRenderer target, float targetAlpha, float fadeTime, float fadeIntervals = 5f, Action callback = null)
	{
		float startAlpha = target.color.a;
		yield return null;

		int steps = Mathf.Max(1, (int)fadeIntervals);
		for (int i = 1; i < steps && fadeTime > 0f && target != null; i++)
		{
			AlphaTo(target, Mathf.Lerp(startAlpha, targetAlpha, (float)i / steps));
			yield return new WaitForSeconds(fadeTime / steps);
		}

		if (target != null)
		{
			AlphaTo(target, targetAlpha);
		}
		if (callback != null)
		{
			callback();
		}
	}
}
