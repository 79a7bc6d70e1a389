/*
 * Maps VIP tier names to fixed display colors, with Novice green as the fallback when a tier is
 * missing or unrecognized. The player's color is read from the progress manager's level info and
 * resolved through the same name lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public static class VIPColors
{
    /// <summary>
    /// Components are 0–255 byte values divided by 255 into Unity's 0–1 range, so 207f / 255f is
    /// about 0.81.
    /// </summary>
    public static Color NOVICE      = new Color( 111f / 255f, 207f / 255f, 6f / 255f, 1f );
    public static Color BRONZE      = new Color( 174f / 255f, 99f / 255f, 36f / 255f, 1f );
    public static Color SILVER      = new Color( 205f / 255f, 205f / 255f, 205f / 255f, 1f );
    public static Color GOLD        = new Color( 253f / 255f, 202f / 255f, 4f / 255f, 1f );
    public static Color PLATINUM    = new Color( 171f / 255f, 182f / 255f, 185f / 255f, 1f );
    public static Color DIAMOND     = new Color( 169f / 255f, 241f / 255f, 1f, 1f );
    public static Color NOIRE       = new Color( 37f / 255f, 37f / 255f, 37f / 255f, 1f);
    public static Color DOUBLEXP    = new Color( 215f / 255f, 71f / 255f, 218f / 255f, 1f);

    public static Color GetPlayerLevelColor()
    {
        // Both null checks come first because the string lookup calls ToUpper on its argument.
        if (PlayerProgressManager.GetInstance().levelInfo == null || PlayerProgressManager.GetInstance().levelInfo.VipColor == null)
            return NOVICE;

        return GetColorForString(PlayerProgressManager.GetInstance().levelInfo.VipColor);
    }

    public static Color GetColorForString(string colorString)
    {
		// Upper-casing makes the match case-insensitive, so "gold" gives GOLD; DOUBLEXP has no
		// name here and cannot be returned.
		switch (colorString.ToUpper())
        {
		case "NOVICE":
			return NOVICE;
		case "BRONZE":
			return BRONZE;
		case "SILVER":
			return SILVER;
		case "GOLD":
			return GOLD;
		case "PLATINUM":
			return PLATINUM;
		case "DIAMOND":
			return DIAMOND;
		case "NOIRE":
			return NOIRE;
		default:
			return NOVICE;
		}
    }

    private static Dictionary<string, int> vipColorDictionary = new Dictionary<string, int>(){
            {"NOVICE", 0}, {"BRONZE", 1}, {"SILVER", 2}, {"GOLD", 3}, {"PLATINUM", 4}, {"DIAMOND", 5}, {"NOIRE", 6}};

    /// <summary>
    /// The level is ignored and NOVICE is returned.
    /// </summary>
    public static Color GetFriendColorForLevel(int level)
    {
        return VIPColors.NOVICE;
    }

    public static Color GetColorForLevel(int level)
    {
        return VIPColors.NOVICE;
    }
}
