using UnityEngine;

/// <summary>
/// Small shared helpers: colour values, layers, number and name formatting.
/// </summary>
public static class Util
{
	/// <summary>A 0-255 channel value as a 0-1 colour channel.</summary>
	public static float col(byte value)
	{
		return value / 255f;
	}

	/// <summary>A 0-255 channel value as a 0-1 colour channel.</summary>
	public static float col(float value)
	{
		return value / 255f;
	}

	/// <summary>An opaque colour from a 0xRRGGBB value.</summary>
	public static Color col(uint rgb)
	{
		return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
	}

	/// <summary>An opaque colour from a 0xRRGGBB value held in a signed number.</summary>
	public static Color col(long rgb)
	{
		return col(unchecked((uint)rgb));
	}

	/// <summary>An opaque colour from 0-255 channel values.</summary>
	public static Color col(int r, int g, int b)
	{
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}

	/// <summary>
	/// Puts the object and everything under it on the layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		GameObjectUtils.SetLayerRecursively(obj, layer);
	}

	/// <summary>A whole amount with thousands separators, e.g. 1234567 gives "1,234,567".</summary>
	public static string formatNumber(decimal number)
	{
		return Language.FormatNumberWithSperators(decimal.Truncate(number));
	}

	public static string FormatNumber(decimal number)
	{
		return formatNumber(number);
	}

	public static string formatNumber(this long number)
	{
		return formatNumber((decimal)number);
	}

	public static string formatNumber(this int number)
	{
		return formatNumber((decimal)number);
	}

	/// <summary>
	/// How far exp has come from the level's start to its end, as a fraction (0.5 halfway); 1 for
	/// a level with no span.
	/// </summary>
	public static decimal getXpPercentage(decimal exp, decimal levelStart, decimal levelEnd)
	{
		if (levelEnd <= levelStart)
		{
			return 1m;
		}
		return (exp - levelStart) / (levelEnd - levelStart);
	}

	/// <summary>
	/// "First Last" as "First L.", cut to maxLength characters ("..." at the end when cut).
	/// </summary>
	public static string FirstNameLastInitial(this string name, int maxLength)
	{
		if (string.IsNullOrEmpty(name))
		{
			return name;
		}
		string[] parts = name.Trim().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		string shortName = parts.Length > 1 ? parts[0] + " " + parts[parts.Length - 1][0] + "." : parts[0];
		if (maxLength > 3 && shortName.Length > maxLength)
		{
			shortName = shortName.Substring(0, maxLength - 3) + "...";
		}
		return shortName;
	}
}
