using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts text into an object's tk2dTextMesh, each localization parameter's name (such as "{0}")
/// replaced by its value, wrapped at maxLineWidth when wrapText is set.
/// </summary>
public static class Localizer
{
	public static void SetLocalizedText(GameObject textObject, string text, Dictionary<string, string> localizationParams = null, float maxLineWidth = -1, bool wrapText = false)
	{
		if (textObject == null || text == null)
		{
			return;
		}
		tk2dTextMesh textMesh = textObject.GetComponent<tk2dTextMesh>();
		if (textMesh == null)
		{
			return;
		}

		if (wrapText && maxLineWidth > 0)
		{
			textMesh.formatting = true;
			textMesh.wordWrapWidth = (int)maxLineWidth;
		}
		tk2dTextMeshUtils.SetText(textMesh, Language.ApplyParams(text, localizationParams));
	}
}
