using UnityEngine;

public static class ColorUtils
{
	/// <summary>
	/// A start and end colour of a two-colour fill.
	/// </summary>
	public class ColorGradient
	{
		public Color StartColor { get; set; }
		public Color EndColor { get; set; }

		public ColorGradient()
		{
			StartColor = Color.white;
			EndColor = Color.white;
		}

		public ColorGradient(Color startColor, Color endColor)
		{
			StartColor = startColor;
			EndColor = endColor;
		}
	}

	/// <summary>
	/// A colour from 0-255 channel values, fully opaque.
	/// </summary>
	public static Color ColorFromIntRgb(int r, int g, int b)
	{
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}
}
