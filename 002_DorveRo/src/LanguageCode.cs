/// <summary>
/// The languages the localization sheets come in, named by their upper-case code
/// (LocalizationSettings.GetLanguageEnum matches a code against these names).
/// </summary>
public enum LanguageCode
{
    EN
}
