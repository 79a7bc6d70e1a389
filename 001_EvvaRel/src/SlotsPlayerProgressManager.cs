using System;
using System.Collections.Generic;
using DorveRo.Network.Models.Challenges;
using DorveRo.Network.DtoExtensions.Strip;
using DorveRo.Network;

/// <summary>
/// Game-specific progress manager; SetLevelInfo and TranslateGameNameToServerName here replace the
/// base behaviour.
/// </summary>
public class SlotsPlayerProgressManager : PlayerProgressManager
{
	new public static SlotsPlayerProgressManager GetInstance()
    {
        return Manager.GetInstance<SlotsPlayerProgressManager, PlayerProgressManager>(ref instance);
    }

	/// <summary>
	/// Initiationation function for the PlayerProgressManager
	/// </summary>
	public void Init(string sessionId, string accountId, string accountSupportCode, List<DorveRo.Network.Models.Promo> promoGroups, bool stripIsUnlocked, bool rateBonusCollected, DorveRo.Network.Models.LevelInfo levelInfo, decimal vipValue)
	{
		// Base state is set first so the level info and VIP value below are applied on top of it.
		base.Init(sessionId, accountId, accountSupportCode, promoGroups, stripIsUnlocked, rateBonusCollected);
		SetLevelInfo(levelInfo);
        this.VipValue = vipValue;
	}

	public override void SetLevelInfo(DorveRo.Network.Models.LevelInfo info)
	{
		// A null info keeps the previous level info instead of clearing it.
		if(info != null)
		{
			levelInfo = info;
		}
	}


	/// <summary>
	/// A reference to the challenege in the state response based on a challenge ID 
	/// </summary>
	/// <returns>Reference to a specific challenege in the state response</returns>
	/// <param name="challengeId">Challenge identifier.</param>
	public override ChallengeProgress GetMetaForChallengeId(int challengeId)
    {
		// Returns null both when no strip state has arrived yet and when no challenge has the
		// given id.
		if(currentStripState != null)
		{
			foreach(var challenge in currentStripState.Challenges)
			{
				if(challenge.ChallengeId == challengeId)
				{
					return challenge;
				}
			}
		}

        return null;
    }

	/// <summary>
	/// Counts are cumulative: a three-star challenge adds one to bronze, silver and gold, so bronze
	/// is always at least silver and silver at least gold.
	/// </summary>
	public override void GetStarsCompleted(out int bronze, out int silver, out int gold)
	{
		bronze = 0; 
		silver = 0; 
		gold = 0;

		// Unlike GetMetaForChallengeId this does not check currentStripState for null.
		foreach(var cr in currentStripState.Challenges)
		{
			// Challenges with an id of zero or below are not counted.
			if(cr.ChallengeId > 0)
			{
				// Star values other than 1, 2 or 3 add nothing.
				switch(cr.CompletedStars)
				{
					case 3:
						bronze++;
						silver++;
						gold++;
						break;
					case 2:
						bronze++;
						silver++;
						break;
					case 1:
						bronze++;
						break;
				}
			}

		}
	}

	protected override string TranslateGameNameToServerName(string gameName)
	{
		// Matching is case-insensitive; unknown names are passed through lowercased, e.g. "MELRIBEX"
		// becomes "newyork" and "Vegas" becomes "vegas".
		switch(gameName.ToLower())
		{
			case "melribex":
			return "newyork";
			case "piratescove":
			return "pirates";
			case "monstermaniacs":
			return "monstermaniacs";
		}

		return gameName.ToLower();
	}

	public void UpdateUnlocks(DorveRo.Network.Models.Unlocks unlocks)
	{
		Unlocks = unlocks;
	}

	/// <summary>
	/// Sets the active challenge on startup.
	/// </summary>
	/// <param name="activeChallenge">Active challenge from Startup response</param>
	public void SetActiveChallengeOnStarup(ChallengeProgress activeChallenge)
	{
		// Builds a minimal state holding only the active challenge id and an empty challenge list,
		// then adds the one challenge, so the processed state contains exactly that challenge.
		IDictionary<string, object> newStateData = new Dictionary<string, object>();
		newStateData.Add("ActiveChallengeId", activeChallenge.ChallengeId);
		newStateData.Add("Challenges", new List<object>());
		var js = new JourneyStateResponse();
		js = js.UpdateFromDictionary(newStateData);
		js.AddNewChallenge(activeChallenge);
		PlayerProgressManager.GetInstance().ProcessNewStripState (js);
	}
}
