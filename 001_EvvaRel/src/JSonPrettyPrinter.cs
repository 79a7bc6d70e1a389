/*
 * Re-indents JSON text in one pass over its characters. Each brace, bracket and comma starts a new
 * line, indented one tab per open level, using a depth counter shared across the loop. Two helpers
 * look past spaces so that empty arrays such as "[ ]" stay on one line, and text inside string
 * values is copied unchanged.
 */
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
		// Existing line breaks and tabs are removed first so they don't pile up beside the ones
		// added below.
		text = text.Replace(Environment.NewLine, string.Empty);
		text = text.Replace("\t", string.Empty);
		int indentLevel = 0;
		StringBuilder stringBuilder = new StringBuilder();
		Action<StringBuilder, int> appendIndent = delegate(StringBuilder sb, int pos)
		{
			for (int j = 0; j < pos; j++)
			{
				sb.Append("\t");
			}
		};
		// Walks back from index i to the nearest character that isn't a space; returns null at the
		// start of the text or when only spaces come before it.
		Func<string, int, char?> previousNonSpace = delegate(string s, int i)
		{
			if (string.IsNullOrEmpty(s) || i <= 0)
			{
				return null;
			}
			char? found = null;
			while (i > 0 && !found.HasValue)
			{
				found = s[i - 1];
				if (found.ToString() == " ")
				{
					found = null;
				}
				i--;
			}
			return found;
		};
		Func<string, int, char?> nextNonSpace = delegate(string s, int i)
		{
			if (string.IsNullOrEmpty(s) || i >= s.Length - 1)
			{
				return null;
			}
			char? found = null;
			i++;
			while (i < s.Length - 1 && !found.HasValue)
			{
				found = s[i++];
				if (found.ToString() == " ")
				{
					found = null;
				}
			}
			return found;
		};
		// Inside a string value every character is copied as it is, so its braces, brackets and
		// commas stay in place; a quote not escaped by a backslash opens or closes the string.
		bool inString = false;
		bool escaped = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (inString || c.ToString() == "\"")
			{
				if (c.ToString() == "\"" && !escaped)
				{
					inString = !inString;
				}
				// A backslash escapes only the next character: in "a\\" the second backslash
				// clears the flag, so the quote after it closes the string.
				escaped = inString && !escaped && c.ToString() == "\\";
				stringBuilder.Append(c);
			}
			else if (c.ToString() == "{")
			{
				indentLevel++;
				stringBuilder.Append(c);
				stringBuilder.Append("\n");
				appendIndent(stringBuilder, indentLevel);
			}
			else if (c.ToString() == "}")
			{
				// The depth drops before the newline is written, so the closing brace lines up
				// with the line that opened the object.
				indentLevel--;
				stringBuilder.Append("\n");
				appendIndent(stringBuilder, indentLevel);
				stringBuilder.Append(c);
			}
			else if (c.ToString() == ",")
			{
				stringBuilder.Append(c);
				stringBuilder.Append("\n");
				appendIndent(stringBuilder, indentLevel);
			}
			else if (c.ToString() == "[")
			{
				stringBuilder.Append(c);
				char? nextChar = nextNonSpace(text, i);
				// A "[" whose next non-space character is "]" adds no depth and no newline, and
				// the "]" branch makes the same check in reverse, so the depth stays balanced.
				if (nextChar.HasValue && nextChar.ToString() != "]")
				{
					indentLevel++;
					stringBuilder.Append("\n");
					appendIndent(stringBuilder, indentLevel);
				}
			}
			else if (c.ToString() == "]")
			{
				char? previousChar = previousNonSpace(text, i);
				if (previousChar.HasValue && previousChar.ToString() != "[")
				{
					indentLevel--;
					stringBuilder.Append("\n");
					appendIndent(stringBuilder, indentLevel);
				}
				stringBuilder.Append(c);
			}
			else
			{
				stringBuilder.Append(c);
			}
		}
		return stringBuilder.ToString().Trim();
	}
}
