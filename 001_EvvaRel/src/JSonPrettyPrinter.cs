using System;
using System.Text;

public class JSonPrettyPrinter
{
	public static string Pretty(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		// Only the platform newline sequence is stripped, so a lone "\n" or "\r" in the input
		// stays in the output next to the inserted line breaks.
		text = text.Replace(Environment.NewLine, string.Empty);
		text = text.Replace("\t", string.Empty);
		int num = 0;
		StringBuilder stringBuilder = new StringBuilder();
		Action<StringBuilder, int> action = delegate(StringBuilder sb, int pos)
		{
			for (int j = 0; j < pos; j++)
			{
				sb.Append("\t");
			}
		};
		// Looks backward from just before index i, skipping spaces, for the nearest earlier
		// non-space character; null if none.
		Func<string, int, char?> func = delegate(string s, int i)
		{
			if (string.IsNullOrEmpty(s) || i <= 0)
			{
				return null;
			}
			char? result3 = null;
			while (i > 0 && !result3.HasValue)
			{
				result3 = s[i - 1];
				if (result3.ToString() == " ")
				{
					result3 = null;
				}
				i--;
			}
			return result3;
		};
		// Looks forward from just after index i for the next non-space character, but never
		// inspects the final character of the string.
		Func<string, int, char?> func2 = delegate(string s, int i)
		{
			if (string.IsNullOrEmpty(s) || i >= s.Length - 1)
			{
				return null;
			}
			char? result = null;
			i++;
			while (i < s.Length - 1 && !result.HasValue)
			{
				result = s[i++];
				if (result.ToString() == " ")
				{
					result = null;
				}
			}
			return result;
		};
		// Quotes are not tracked, so braces, brackets and commas inside string values are also
		// broken onto new lines.
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c.ToString() == "{")
			{
				num++;
				stringBuilder.Append(c);
				stringBuilder.Append("\n");
				action(stringBuilder, num);
			}
			else if (c.ToString() == "}")
			{
				num--;
				stringBuilder.Append("\n");
				action(stringBuilder, num);
				stringBuilder.Append(c);
			}
			else if (c.ToString() == ",")
			{
				stringBuilder.Append(c);
				stringBuilder.Append("\n");
				action(stringBuilder, num);
			}
			else if (c.ToString() == "[")
			{
				stringBuilder.Append(c);
				// An empty array "[]" stays on one line and does not change the indent level.
				char? result = func2(text, i);
				if (result.HasValue && result.ToString() != "]")
				{
					num++;
					stringBuilder.Append("\n");
					action(stringBuilder, num);
				}
			}
			else if (c.ToString() == "]")
			{
				char? result2 = func(text, i);
				if (result2.HasValue && result2.ToString() != "[")
				{
					num--;
					stringBuilder.Append("\n");
					action(stringBuilder, num);
				}
				stringBuilder.Append(c);
			}
			else
			{
				stringBuilder.Append(c);
			}
		}
		// Trim removes the leading or trailing newlines and tabs a top-level brace or bracket may
		// leave.
		return stringBuilder.ToString().Trim();
	}
}
