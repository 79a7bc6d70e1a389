using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps an object's text in the current language: it remembers the text key and parameters,
/// and Relocalize sets the text again (after the parameters or the language changed).
/// </summary>
public class DynamicTranslate : MonoBehaviour
{
	public string Key;
	public Dictionary<string, string> LocalizationParams;
	public float MaxLineWidth = -1;
	public bool WrapText;

	/// <summary>
	/// Gives the object a DynamicTranslate (reusing one it has) for the key and sets its text.
	/// </summary>
	public static DynamicTranslate Add(GameObject textObject, string key, Dictionary<string, string> localizationParams = null, float maxLineWidth = -1, bool wrapText = false)
	{
		DynamicTranslate translate = textObject.GetComponent<DynamicTranslate>();
		if (translate == null)
		{
			translate = textObject.AddComponent<DynamicTranslate>();
		}
		translate.Key = key;
		translate.LocalizationParams = localizationParams;
		translate.MaxLineWidth = maxLineWidth;
		translate.WrapText = wrapText;
		translate.Relocalize();
		return translate;
	}

	public void Relocalize()
	{
		Localizer.SetLocalizedText(gameObject, Language.Get(Key), LocalizationParams, MaxLineWidth, WrapText);
	}
}
