using UnityEngine;

/// <summary>
/// Colour blends that go round the colour wheel rather than straight through RGB.
/// </summary>
public static class ColorExtension
{
	/// <summary>
	/// Sets result to the colour t of the way from `from` to `to`: hue, saturation and value are
	/// interpolated in HSV (the hue the short way round the wheel), alpha linearly.
	/// </summary>
	public static void LerpHue(ref Color result, Color from, Color to, float t)
	{
		t = Mathf.Clamp01(t);
		float h1, s1, v1, h2, s2, v2;
		ToHSV(from, out h1, out s1, out v1);
		ToHSV(to, out h2, out s2, out v2);
		float dh = h2 - h1;
		if (dh > 0.5f) dh -= 1f;
		else if (dh < -0.5f) dh += 1f;
		float h = h1 + dh * t;
		h -= Mathf.Floor(h);
		result = FromHSV(h, Mathf.Lerp(s1, s2, t), Mathf.Lerp(v1, v2, t));
		result.a = Mathf.Lerp(from.a, to.a, t);
	}

	private static void ToHSV(Color c, out float h, out float s, out float v)
	{
		float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
		float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
		float delta = max - min;
		v = max;
		s = max > 0f ? delta / max : 0f;
		if (delta <= 0f) h = 0f;
		else if (max == c.r) h = ((c.g - c.b) / delta) / 6f;
		else if (max == c.g) h = (2f + (c.b - c.r) / delta) / 6f;
		else h = (4f + (c.r - c.g) / delta) / 6f;
		if (h < 0f) h += 1f;
	}

	private static Color FromHSV(float h, float s, float v)
	{
		float sector = h * 6f;
		int i = (int)Mathf.Floor(sector) % 6;
		float f = sector - Mathf.Floor(sector);
		float p = v * (1f - s), q = v * (1f - s * f), u = v * (1f - s * (1f - f));
		switch (i)
		{
			case 0: return new Color(v, u, p);
			case 1: return new Color(q, v, p);
			case 2: return new Color(p, v, u);
			case 3: return new Color(p, q, v);
			case 4: return new Color(u, p, v);
			default: return new Color(v, p, q);
		}
	}
}
