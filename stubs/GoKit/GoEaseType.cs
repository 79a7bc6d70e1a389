// Stands in for GoKit's easing (GoEaseType and the easing classes GoEaseLinear, GoEaseCubic and
// GoEaseBack that the parts call directly). Every easing function takes (t, b, c, d): the time into
// the tween, the start value, the change and the duration, and returns the value at t.
using System;

public enum GoEaseType
{
	Linear,
	SineIn, SineOut, SineInOut,
	QuadIn, QuadOut, QuadInOut,
	CubicIn, CubicOut, CubicInOut,
	QuintIn, QuintOut, QuintInOut,
	ExpoIn, ExpoOut, ExpoInOut,
	CircIn, CircOut, CircInOut,
	ElasticIn, ElasticOut, ElasticInOut,
	BackIn, BackOut, BackInOut,
	BounceIn, BounceOut, BounceInOut,
	/// <summary>The same curves under the other names the parts use.</summary>
	BackEaseIn, BounceEaseIn, BounceEaseOut, BounceEaseInOut, ClampedBounceOut,
	/// <summary>A sine in-out swing.</summary>
	Swing,
	/// <summary>Out to the change and back to the start, with a dying wobble.</summary>
	Punch
}

public static class GoEaseLinear
{
	public static float EaseNone(float t, float b, float c, float d)
	{
		return c * t / d + b;
	}
}

public static class GoEaseCubic
{
	public static float EaseIn(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * t + b;
	}
}

public static class GoEaseBack
{
	private const float Overshoot = 1.70158f;
	private const float SmallOvershoot = 0.6f;

	public static float EaseIn(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t * ((Overshoot + 1f) * t - Overshoot) + b;
	}

	public static float EaseOut(float t, float b, float c, float d)
	{
		return EaseOut(t, b, c, d, Overshoot);
	}

	/// <summary>Back out with a smaller overshoot past the end before settling.</summary>
	public static float EaseOutSmallBounce(float t, float b, float c, float d)
	{
		return EaseOut(t, b, c, d, SmallOvershoot);
	}

	public static float EaseInOut(float t, float b, float c, float d)
	{
		float s = Overshoot * 1.525f;
		t /= d / 2f;
		if (t < 1f)
			return c / 2f * (t * t * ((s + 1f) * t - s)) + b;
		t -= 2f;
		return c / 2f * (t * t * ((s + 1f) * t + s) + 2f) + b;
	}

	private static float EaseOut(float t, float b, float c, float d, float s)
	{
		t = t / d - 1f;
		return c * (t * t * ((s + 1f) * t + s) + 1f) + b;
	}
}

internal static class GoEaseFunctions
{
	/// <summary>The fraction (0 at the start, 1 at the end; it may overshoot) of the change at t of d.</summary>
	public static float Fraction(GoEaseType type, float t, float d)
	{
		if (d <= 0f)
			return 1f;
		float p = Math.Max(0f, Math.Min(t / d, 1f));
		switch (type)
		{
			case GoEaseType.Linear: return p;
			case GoEaseType.SineIn: return 1f - (float)Math.Cos(p * Math.PI / 2);
			case GoEaseType.SineOut: return (float)Math.Sin(p * Math.PI / 2);
			case GoEaseType.SineInOut:
			case GoEaseType.Swing: return 0.5f - (float)Math.Cos(p * Math.PI) / 2f;
			case GoEaseType.QuadIn: return p * p;
			case GoEaseType.QuadOut: return 1f - (1f - p) * (1f - p);
			case GoEaseType.QuadInOut: return InOut(p, 2);
			case GoEaseType.CubicIn: return p * p * p;
			case GoEaseType.CubicOut: return 1f - (float)Math.Pow(1f - p, 3);
			case GoEaseType.CubicInOut: return InOut(p, 3);
			case GoEaseType.QuintIn: return (float)Math.Pow(p, 5);
			case GoEaseType.QuintOut: return 1f - (float)Math.Pow(1f - p, 5);
			case GoEaseType.QuintInOut: return InOut(p, 5);
			case GoEaseType.ExpoIn: return p == 0f ? 0f : (float)Math.Pow(2, 10 * (p - 1));
			case GoEaseType.ExpoOut: return p == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
			case GoEaseType.ExpoInOut:
				if (p == 0f || p == 1f) return p;
				return p < 0.5f ? (float)Math.Pow(2, 20 * p - 10) / 2f : (2f - (float)Math.Pow(2, -20 * p + 10)) / 2f;
			case GoEaseType.CircIn: return 1f - (float)Math.Sqrt(1f - p * p);
			case GoEaseType.CircOut: return (float)Math.Sqrt(1f - (p - 1f) * (p - 1f));
			case GoEaseType.CircInOut:
				return p < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * p * p)) / 2f : ((float)Math.Sqrt(1f - (2f * p - 2f) * (2f * p - 2f)) + 1f) / 2f;
			case GoEaseType.ElasticIn: return 1f - ElasticOut(1f - p);
			case GoEaseType.ElasticOut: return ElasticOut(p);
			case GoEaseType.ElasticInOut: return p < 0.5f ? (1f - ElasticOut(1f - 2f * p)) / 2f : (1f + ElasticOut(2f * p - 1f)) / 2f;
			case GoEaseType.BackIn:
			case GoEaseType.BackEaseIn: return GoEaseBack.EaseIn(p, 0f, 1f, 1f);
			case GoEaseType.BackOut: return GoEaseBack.EaseOut(p, 0f, 1f, 1f);
			case GoEaseType.BackInOut: return GoEaseBack.EaseInOut(p, 0f, 1f, 1f);
			case GoEaseType.BounceIn:
			case GoEaseType.BounceEaseIn: return 1f - BounceOut(1f - p);
			case GoEaseType.BounceOut:
			case GoEaseType.BounceEaseOut:
			case GoEaseType.ClampedBounceOut: return BounceOut(p);
			case GoEaseType.BounceInOut:
			case GoEaseType.BounceEaseInOut: return p < 0.5f ? (1f - BounceOut(1f - 2f * p)) / 2f : (1f + BounceOut(2f * p - 1f)) / 2f;
			case GoEaseType.Punch:
				if (p == 0f || p == 1f) return 0f;
				return (float)(Math.Pow(2, -10 * p) * Math.Sin(p * 6 * Math.PI));
			default: return p;
		}
	}

	private static float InOut(float p, int power)
	{
		return p < 0.5f ? (float)Math.Pow(2 * p, power) / 2f : 1f - (float)Math.Pow(2 - 2 * p, power) / 2f;
	}

	private static float ElasticOut(float p)
	{
		if (p == 0f || p == 1f) return p;
		return (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
	}

	private static float BounceOut(float p)
	{
		const float n = 7.5625f, d = 2.75f;
		if (p < 1f / d) return n * p * p;
		if (p < 2f / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
		if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
		p -= 2.625f / d;
		return n * p * p + 0.984375f;
	}
}
