using System.Collections;
using UnityEngine;

/// <summary>
/// Bezier curves through the given control points (the first and last are the ends), at t from
/// 0 to 1, and a move of an object along one. Bezier2 takes three points, Bezier3 four, Bezier6
/// six and Bezier8 eight.
/// </summary>
public static class BezierCurve
{
	/// <summary>An easing function in GoKit's form: (elapsed, start, change, duration).</summary>
	public delegate float EasingDelegate(float t, float b, float c, float d);

	public static Vector3 Bezier2(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
		return Evaluate(t, p0, p1, p2);
	}

	public static Vector3 Bezier3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		return Evaluate(t, p0, p1, p2, p3);
	}

	public static Vector3 Bezier6(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, Vector3 p5, float t)
	{
		return Evaluate(t, p0, p1, p2, p3, p4, p5);
	}

	public static Vector3 Bezier8(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, Vector3 p5, Vector3 p6, Vector3 p7, float t)
	{
		return Evaluate(t, p0, p1, p2, p3, p4, p5, p6, p7);
	}

	/// <summary>
	/// Moves obj from where it is to end along the cubic curve through control1 and control2, over
	/// duration seconds, its progress shaped by ease.
	/// </summary>
	public static IEnumerator BezierAnimation(GameObject obj, float duration, Vector3 end, Vector3 control1, Vector3 control2, EasingDelegate ease)
	{
		Vector3 start = obj.transform.position;
		float elapsed = 0f;
		while (elapsed < duration && obj != null)
		{
			float t = ease != null ? ease(elapsed, 0f, 1f, duration) : elapsed / duration;
			obj.transform.position = Bezier3(start, control1, control2, end, t);
			elapsed += Time.deltaTime;
			yield return null;
		}
		if (obj != null)
		{
			obj.transform.position = end;
		}
	}

	/// <summary>
	/// De Casteljau: repeated linear blends of neighbouring points.
	/// </summary>
	private static Vector3 Evaluate(float t, params Vector3[] points)
	{
		Vector3[] p = (Vector3[])points.Clone();
		for (int level = p.Length - 1; level > 0; level--)
		{
			for (int i = 0; i < level; i++)
			{
				p[i] = Vector3.LerpUnclamped(p[i], p[i + 1], t);
			}
		}
		return p[0];
	}
}
