/*
 * Sets text and colour on tk2d text meshes, fits text to a size, and measures string width.
 * SetText is the shared path: it mirrors the text into a "shadow" or "Shadow" child, and
 * SetTextInBounds calls it repeatedly while shortening the text.
 */
using System.Diagnostics;
using UnityEngine;

public class tk2dTextMeshUtils
{
	/// <summary>
	/// Setting maxChars to the text length gives the mesh room for every character. Unchanged text
	/// returns early, which skips a Commit.
	/// </summary>
	public static void SetText(tk2dTextMesh textMesh, string text)
	{
		if (textMesh == null)
		{
			Trace.TraceError("Passed tk2dTextMesh was null!");
			return;
		}
		if (text == null)
		{
			Trace.TraceError("Trying to set text to NULL for textMesh[" + textMesh.name + "]");
			return;
		}
		if (textMesh.text == text)
			return;

		textMesh.maxChars = text.Length;
		textMesh.text = text;
		textMesh.Commit();

		GameObject shadow = tk2dSpriteUtils.GetChildGameObjectByName(textMesh.gameObject, "shadow");
		if (shadow == null)
			shadow = tk2dSpriteUtils.GetChildGameObjectByName(textMesh.gameObject, "Shadow");

		if (shadow != null)
		{
			tk2dTextMesh shadowMesh = shadow.GetComponent<tk2dTextMesh>();
			shadowMesh.maxChars = text.Length;
			shadowMesh.text = text;
			shadowMesh.Commit();
		}
	}

	/// <summary>
	/// A newly added BoxCollider2D sizes itself to the rendered text, so the loop adds one,
	/// compares it with textSize, and drops one character at a time. If anything was cut, two more
	/// characters go and "..." is appended: "Jackpot" that fits as "Jackp" ends as "Jac...".
	/// </summary>
	public static void SetTextInBounds(tk2dTextMesh textMesh, string text, Vector2 textSize)
	{
		if (textMesh == null)
		{
			Trace.TraceError("Passed tk2dTextMesh was null!");
			return;
		}
		if (text == null)
		{
			Trace.TraceError("Trying to set text to NULL for textMesh[" + textMesh.name + "]");
			return;
		}

		string fittedText = text;
		bool truncated = false;
		SetText(textMesh, fittedText);

		BoxCollider2D collider = textMesh.gameObject.AddComponent<BoxCollider2D>();
		while (collider.size.x > textSize.x || collider.size.y > textSize.y)
		{
			truncated = true;
			fittedText = fittedText.Substring(0, fittedText.Length - 1);
			// DestroyImmediate removes the old collider at once, so the next AddComponent measures
			// the new text.
			Object.DestroyImmediate(collider);
			SetText(textMesh, fittedText);
			collider = textMesh.gameObject.AddComponent<BoxCollider2D>();
		}
		Object.DestroyImmediate(collider);

		if (truncated)
			fittedText = fittedText.Substring(0, fittedText.Length - 2) + "...";

		SetText(textMesh, fittedText);
	}

	/// <summary>
	/// Sums per-character widths, with the space width taken as width("a a") minus twice
	/// width("a"); for example, 26 − 2×10 = 6. A non-null textMesh is measured through its renderer
	/// and has its text overwritten by the probe strings. Otherwise tkTextMesh must be non-null.
	/// </summary>
	public static float GetTextWidth(TextMesh textMesh, tk2dTextMesh tkTextMesh, string s)
	{
		char[] chars = s.ToCharArray();
		float width = 0f;
		Renderer textRenderer = null;
		float charWidth;
		float spaceWidth;

		if (textMesh != null)
		{
			textRenderer = textMesh.GetComponent<Renderer>();
			textMesh.text = "a";
			charWidth = textRenderer.bounds.size.x;
			textMesh.text = "a a";
			spaceWidth = textRenderer.bounds.size.x - 2f * charWidth;
		}
		else
		{
			charWidth = tkTextMesh.GetEstimatedMeshBoundsForString("a").size.x;
			spaceWidth = tkTextMesh.GetEstimatedMeshBoundsForString("a a").size.x - 2f * charWidth;
		}

		for (int i = 0; i < chars.Length; i++)
		{
			char c = chars[i];
			if (c == ' ')
			{
				width += spaceWidth;
			}
			else
			{
				float letterWidth;
				if (textMesh != null)
				{
					textMesh.text = string.Empty + c;
					letterWidth = textRenderer.bounds.size.x;
				}
				else
				{
					letterWidth = tkTextMesh.GetEstimatedMeshBoundsForString(string.Empty + c).size.x;
				}
				width += letterWidth;
			}
		}

		return width;
	}

	public static void SetColor(tk2dTextMesh textMesh, Color color)
	{
		if (textMesh == null)
		{
			Trace.TraceError("Passed tk2dTextMesh was null!");
			return;
		}
		// Equal colours return early, which skips a Commit.
		if (textMesh.color == color)
			return;

		textMesh.color = color;
		textMesh.Commit();
	}
}
