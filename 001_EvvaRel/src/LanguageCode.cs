/// <summary>
/// The languages the text table can be in, by code.
/// </summary>
public enum LanguageCode
{
	EN
}
