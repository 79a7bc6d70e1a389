/*
 * Answers level-unlock and promo-test questions and picks a win celebration level. Promo
 * membership comes from PlayerProgressManager's promo groups and is memoised per promo-and-group
 * pair. Game unlock levels come from the game cards in LiteConfigAdapter's data model. Autospin,
 * line-bet and strip unlocks come from an Unlockables model, which SetUnlockables must supply
 * before those queries run. GetSpinWinningLevel combines the inherited metadata and the last
 * wager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.LiteConfig;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.DtoExtensions;
using Models = DorveRo.Network.Models;


public class GameManager : GameManagerBase
{
	private Models.Unlockables Unlockables;
	private Dictionary<string,bool> cachedPromoTests = new Dictionary<string, bool> ();
	
    /// <summary>
    /// Passes the base class's static instance field, so this accessor and
    /// GameManagerBase.GetInstance use the same slot.
    /// </summary>
    public new static GameManager GetInstance() { return Manager.GetInstance<GameManager, GameManagerBase>(ref instance); }

	/// <summary>
	/// Matches a group whose Id equals promo ignoring case and whose Group equals group exactly.
	/// With cache true, the answer is read from or stored under the key promo + group. With cache
	/// false the cache is neither read nor written, so a value set through setTestResult is
	/// bypassed.
	/// </summary>
	public bool isTestActive(string promo, string group, bool cache = true)
	{
		// If the test results were already cached, we don't need to check & use the cached result
		if (cache && cachedPromoTests.ContainsKey (promo + group))
		{
			return cachedPromoTests [promo + group];
		}

		bool foundPromo = false;  

		// See if we have this group for our promos
		List<Promo> promoGroups = PlayerProgressManager.GetInstance().GetPromoGroups();

		if( promoGroups.Any(x => promo.Equals(x.Id, StringComparison.OrdinalIgnoreCase) && x.Group == group))
		{
			foundPromo = true;
		}
		else
		{
			foundPromo = false;
		}

		// So that we don't ask every time
		if(cache)
		{
			cachedPromoTests [promo + group] = foundPromo;
		}

		return foundPromo;
	}

	public void setTestResult(string promo, string group, bool result)
	{
		// Overwrites the memoised answer, so later cached isTestActive calls return result without
		// consulting the promo groups.
		cachedPromoTests [promo + group] = result;
	}

    public override bool IsAnyUnlockAtLevel(int level)
    {
        // Dereferences the Unlockables model, so SetUnlockables must have run first.
        return Unlockables.IsAnyUnlockAtLevel(level);
    }

    public void SetUnlockables(Models.Unlockables unlockables)
    {
        Unlockables = unlockables;
    }
    public override bool IsGameUnlockedAtLevel(int level)
    {
        var gameCards = LiteConfigAdapter.Instance.DataModel.GameCards();
        var result = gameCards.Where(gameCard => gameCard.UnlockLevel == level).FirstOrDefault();

        return result != null;
    }

    public override int GetUnlockLevelForGame(string gameName)
    {
        var gameCards = LiteConfigAdapter.Instance.DataModel.GameCards();
        // GameId is matched case-sensitively, the first matching card wins, and -1 means that no
        // card has that id.
        var result = gameCards.Where(gameCard => gameCard.GameId == gameName).FirstOrDefault();

        return result != null ? result.UnlockLevel : -1;
    }

    public override string GetGameUnlockedAtLevel(int level)
    {
        var gameCards = LiteConfigAdapter.Instance.DataModel.GameCards();
        // If several cards share the level, the first in the card list is returned; no match gives
        // an empty string rather than the base class's null.
        var result = gameCards.Where(gameCard => gameCard.UnlockLevel == level).FirstOrDefault();

        return result != null ? result.GameId : string.Empty;
    }

    public Models.Unlockables.Unlockable<int> GetAutoSpinUnlocks()
    {
        return Unlockables.Autospins;
    }

    public bool IsAutoSpinUnlockedAtLevel(int level)
    {
        var autospinUnlocks = GetAutoSpinUnlocks();
        // A missing Autospins entry counts as not unlocked instead of being queried.
        return autospinUnlocks != null && autospinUnlocks.IsUnlockAtLevel(level);
    }

    public int GetAutoSpinUnlockedAtLevel(int level)
    {
        var autospinUnlocks = GetAutoSpinUnlocks();
        return autospinUnlocks.GetUnlockValueAtLevel(level);
    }

    public Models.Unlockables.Unlockable<int> GetLineBetUnlocks()
    {
        return Unlockables.LineBets;
    }

    public bool IsLineBetUnlockedAtLevel(int level)
    {
        var lineBetUnlocks = GetLineBetUnlocks();
        return lineBetUnlocks.IsUnlockAtLevel(level);
    }

    public int GetLineBetUnlockedAtLevel(int level)
    {
        var lineBetUnlocks = GetLineBetUnlocks();
        return lineBetUnlocks.GetUnlockValueAtLevel(level);
    }

    //get the highest line count unlocked at a given level
    public int GetHighestLineUnlockedAtLevel(int level)
    {
        var lineBetUnlocks = GetLineBetUnlocks();
        // Counts the LevelsUnlocked entries at or below level and uses count minus one as an index
        // into Values, which treats the two lists as parallel and ascending. Example:
        // LevelsUnlocked {1, 5, 10}, Values {10, 20, 30} and level 7 give two matches, index 1 and
        // result 20. At level 0 the index stays -1 and the result is 0, as it is for an index past
        // the end of Values.
        int index = -1;
        foreach (int lineCount in lineBetUnlocks.LevelsUnlocked)
        {
            if (level >= lineCount)
            {
                index++;
            }
        }
        if (index >= 0 && lineBetUnlocks.Values.Count > index)
        {
            return lineBetUnlocks.Values[index];
        }
        else
        {
            return 0;
        }
    }

    public string GetSpinWinningLevel(float amount, bool useWager = true)
    {
		// With useWager the amount becomes a multiple of the last wager. A zero wager with a
		// positive amount gives infinity, which no threshold exceeds, so the fallback below
		// applies.
		float multi = useWager ? (amount / GetLastWageredAmount ()) : amount;
		State state = ((State)metaData.GetState ("SlotsState"));
		if (state != null)
		{
			long t = long.MaxValue;
			int g = -1;
			// The first threshold holding the largest value, taken when no threshold is above the multiple.
			int topIndex = -1;
			// Keeps the smallest threshold strictly above the multiple and the first index holding
			// the largest threshold. Example: with thresholds 5, 10 and 25, a multiple of 7 picks
			// 10's level, while 25 or 30 has nothing above it and picks 25's level.
			for (int k = 0; k < state.celebrationThreshHolds.Length; k++) 
			{
				if (topIndex < 0 || state.celebrationThreshHolds[k].threshHold > state.celebrationThreshHolds[topIndex].threshHold)
				{
					topIndex = k;
				}
                if ((multi < state.celebrationThreshHolds[k].threshHold) && (state.celebrationThreshHolds[k].threshHold < t)) 
				{
					g = k;
					t = (int)state.celebrationThreshHolds[k].threshHold;
				}
			}
			if (g < 0)
			{
				g = topIndex;
			}
			if (g >= 0)
			{
				return state.celebrationThreshHolds[g].level;
			}
		}
		// Used when there is no SlotsState metadata or no thresholds.
		return "Win_01";
    }

    public override bool IsStripUnlocked()
    {
        return PlayerProgressManager.GetInstance().stripIsUnlocked;
    }

    public override bool IsStripUnlockedAtLevel(int level)
    {
        // Matches the exact level only, while IsStripUnlocked reports the player's current state.
        return Unlockables.StripLevelUnlocked == level;
    }

    
}
