using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's text table: entries by key, in named sheets (LocalizationLoadController fills
/// "Sheet1" from the language XML). A key found in no sheet reads as the key itself.
/// </summary>
public static class Language
{
	public static Dictionary<string, Dictionary<string, string>> currentEntrySheets = new Dictionary<string, Dictionary<string, string>>
	{
		{ "Sheet1", new Dictionary<string, string>() }
	};

	private static LanguageCode currentLanguage = LanguageCode.EN;

	public static string CurrentLanguage()
	{
		return currentLanguage.ToString();
	}

	public static string Get(string key)
	{
		if (key == null)
		{
			return null;
		}
		foreach (Dictionary<string, string> sheet in currentEntrySheets.Values)
		{
			string value;
			if (sheet.TryGetValue(key, out value))
			{
				return value;
			}
		}
		return key;
	}

	/// <summary>
	/// The entry for key with each parameter's name replaced by its value.
	/// </summary>
	public static string Get(string key, Dictionary<string, string> localizationParams)
	{
		return ApplyParams(Get(key), localizationParams);
	}

	public static string ApplyParams(string text, Dictionary<string, string> localizationParams)
	{
		if (localizationParams != null)
		{
			foreach (KeyValuePair<string, string> param in localizationParams)
			{
				text = text.Replace(param.Key, param.Value);
			}
		}
		return text;
	}

	/// <summary>
	/// Whole amounts with thousands separators, e.g. 1234567 gives "1,234,567"; a fraction keeps
	/// up to two places.
	/// </summary>
	public static string FormatNumberWithSperators(decimal number)
	{
		return number.ToString("#,0.##", CultureInfo.InvariantCulture);
	}
}
