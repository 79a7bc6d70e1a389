/*
 * Turns a count into display text, either with plain thousands separators or divided by a power of
 * a thousand and given a K, M, B or T suffix. The two lookup tables share one index, chosen by how
 * many digit groups the number has. The decimal format string is cached in static fields and
 * rebuilt only when the requested decimals change.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class NumberFormatter
{
	public enum FORMATTING
	{
		COMMAS_ONLY = 1,
		SHORT,
		SHORT_TWO_ZEROS = 4,
		SPACE_IN_BETWEEN = 8
	}

	private static string[] Symbol = new string[6]
	{
		string.Empty,
		string.Empty,
		"K",
		"M",
		"B",
		"T"
	};

	private static decimal[] Notation = new decimal[6]
	{
		new decimal(1),
		new decimal(1),
		new decimal(1000),
		new decimal(1000000),
		new decimal(1000000000),
		new decimal(1000000000000)
	};

	private static string format = "#,##0.##";

	private static int previousDecimals = 2;

	public static string FormatNumber(long num, [Optional][DefaultParameterValue(FORMATTING.SHORT)] FORMATTING options, int decimals = 2)
	{
		if (options.HasFlag(FORMATTING.COMMAS_ONLY))
		{
			return num.ToString("#,##0");
		}
		return FormatShort(num, options, decimals);
	}

	/// <summary>
	/// A decimal amount (chips, points) formats as its whole part does.
	/// </summary>
	public static string FormatNumber(decimal num, FORMATTING options = FORMATTING.SHORT, int decimals = 2)
	{
		return FormatNumber((long)decimal.Truncate(num), options, decimals);
	}

	private static string FormatShort(long num, FORMATTING options, int decimals)
	{
		if (num < 0)
		{
			return "NA";
		}
		int length = num.ToString().Length;
		int notationIndex = 0;
		if (options.HasFlag(FORMATTING.SHORT_TWO_ZEROS))
		{
			// Rounds the group count up: 1500 has 4 digits, and ceil(4/3) = 2 gives "1.5K"; 999
			// gives index 1, which divides by 1 and adds no suffix.
			notationIndex = (int)Mathf.Ceil(length / 3f);
		}
		else
		{
			if (length < 9)
			{
				return num.ToString("#,##0");
			}
			// Here 1234567890 has 10 digits, giving index 3, so it prints as "1,234.57M" with two
			// decimals.
			notationIndex = length / 3;
		}
		// Very long numbers would index past the tables, so the index is capped at 5, the T entry.
		notationIndex = Mathf.Min(notationIndex, Notation.Length - 1);
		string text = string.Empty;
		if (decimals != previousDecimals)
		{
			previousDecimals = decimals;
			format = "#,##0." + new string('#', decimals);
		}
		text = Math.Round(num / Notation[notationIndex], decimals).ToString(format);
		if (options.HasFlag(FORMATTING.SPACE_IN_BETWEEN))
		{
			text += " ";
		}
		return text + Symbol[notationIndex];
	}
}
