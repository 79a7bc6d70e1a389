/*
 * Per-game settings looked up by game name. Each method compares the name against a few fixed
 * titles and returns a flag, count, delay or color. When no title matches, it returns a default.
 * No state is kept, so the calls may come in any order.
 */
using UnityEngine;
using System;

public static class GameDataManager
{
	public static bool GetUsingDDE(string name)
	{
		if (name == "Luxor")
			return true;

		if (name == "Piratescove")
			return true;

		if (name == "Monstermaniacs")
			return true;

		return false;
	}


    public static bool UsingSeparateSubView(string name)
    {
        // Unlike the other lookups, this one matches a substring, so any longer name containing
        // Monstermaniacs also returns true. A null name throws here, whereas the == comparisons
        // elsewhere just fall through to the default.
        if (name.Contains("Monstermaniacs"))
            return true;
        
        return false;
    }

	public static bool ShouldCreateDivider(string name)
	{
		if (name == "Luxor")
			return true;

		return false;
	}

	public static bool UsingGenericPayline(string name)
	{
		if (name == "Reelchef")
			return true;

		return false;
	}

	public static Color FSAccumulatorColor(string name)
	{
		if (name == "Monstermaniacs")
			return new Color(0.4f, 1.0f, 1.0f);

		if (name == "Reelchef")
			return new Color(0.44f, 1.0f, 1.0f);

		return new Color(1.0f, 0.8f, 0.1f);
	}

	public static bool ShouldCreateFSDialog(string name)
	{
		if (name == "Reelchef")
			return true;

		return false;
	}

	public static bool TransitionSoundSeparated(string name)
	{
		if (name == "Luxor")
			return true;

		return false;
	}

	/// <summary>
	/// Unmatched names get 3, the same value as Piratescove.
	/// </summary>
	public static int GetFreeSpinValue(string name)
	{
		if (name == "Luxor")
			return 2;
		else if (name == "Piratescove")
			return 3;
		else if (name == "Monstermaniacs")
			return 1;

		return 3;
	}


	public static int GetReelIndexCount(string name)
	{
		if (name == "Luxor")
			return 12;
		else if (name == "Piratescove")
			return 8;
		else if (name == "Monstermaniacs")
			return 15;

		return 3;
	}

	public static int GetSmallWinIndexCount(string name)
	{
		if (name == "Luxor")
			return 6;
		else if (name == "Piratescove")
			return 6;
		else if (name == "Monstermaniacs")
			return 6;

		return 3;
	}

	public static float FreeSpinSoundDelay(string name)
	{
		if (name == "Luxor")
			return 0;
		else if (name == "Piratescove")
			return 1;

		return 0;
	}

	public static float FreeSpinInstantSoundDelay(string name)
	{
		if (name == "Luxor")
			return 0;
		else if (name == "Piratescove")
			return 1.7f;

		return 0;
	}
}
