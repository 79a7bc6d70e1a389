/*
 * Holds localization asset settings and maps a language code string to a LanguageCode value.
 */
using UnityEngine;
using System;

[Serializable]
public class LocalizationSettings : ScriptableObject
{
    public string[] sheetTitles;
    public string defaultLangCode= "EN";

	[HideInInspector]
	public bool useSystemLanguagePerDefault;

    public LocalizationSettings()
    {
    }

    public static LanguageCode GetLanguageEnum(string langCode)
    {
        // Matches by enum name after upper-casing, so "en" matches EN; an unknown code is logged
        // and falls back to EN.
        langCode = langCode.ToUpper();
        foreach (LanguageCode code in Enum.GetValues(typeof(LanguageCode)))
        {
            if (code + "" == langCode)
            {
                return code;
            }
        }
        Debug.LogError("ERORR: There is no language: ["+ langCode+"]");
        return LanguageCode.EN;
    }
}
