/*
 * Hands the sections of a server Common DTO to game systems. TriggerAllEvents runs the core group
 * (balances, challenges, level-up) before the meta group (unlocks, adventure, quests, mystery
 * boxes, journey, progressive jackpots, treasure hunt, gamble). Each trigger skips its section
 * when it is null, except balances and the loyalty accumulator, which are forwarded on every call.
 * Several triggers read delta totals from common.Balances, so Balances must be non-null whenever
 * those sections are present.
 */
using System.Diagnostics;
using DorveRo.Network;
using DorveRo.Network.Models;

public static class TriggerCommonDtoEvents
{
	// EVENT HANDLERS =================================================================
	public static void TriggerAllEvents(Common common)
	{
		// Core events run first, so balance, challenge and level listeners have been notified
		// before any meta controller updates.
		TriggerEvents(common);
		TriggerMetaEvents(common);
	}

    public static void TriggerEvents(Common common)
    {
        TriggerInformOfBalancesEvent(common);
        TriggerChallengeEvents(common);
        TriggerLevelUpEvent(common);
    }

	public static void TriggerMetaEvents(Common common)
	{
		TriggerUnlocksEvents(common);
		TriggerAdventureTimeEvents(common);
		TriggerQuestStatesEvents(common);
		TriggerMysteryBoxEvent(common);
		TriggerJourneySummaryEvents(common);
		TriggerProgressiveEvents(common);
		TriggerTreasureHuntTriggerEvents(common);
		TriggerGambleEvents(common);
	}

	public static void TriggerMysteryBoxEvent(Common common)
	{
		if (common.MysteryBoxes != null)
		{
			SlotsQuestController questController = SlotsMetaControllers.GetInstance().SlotsQuestController;
			// Boxes are added only into an empty manager: a count of 0 with 2 incoming boxes adds
			// them, while a count of 1 skips the add. SetupMysteryBoxes runs either way, even with
			// an empty list.
			if (questController.Manager.MysteryBoxCount < 1 && common.MysteryBoxes.Count > 0)
			{
				questController.Manager.AddMysteryBoxes(common.MysteryBoxes);
			}

			questController.SetupMysteryBoxes(common.MysteryBoxes);
		}
	}

	public static void TriggerAdventureTimeEvents(Common common)
	{
		if (common.AdventureCommon != null)
		{
			// The delta is only traced; the controller receives just the DTO. Balances is
			// dereferenced here, so it must be set whenever AdventureCommon is.
			decimal adventureDelta = common.Balances.GetDeltaTotal(DeltaCurrencyType.Credits, DeltaReason.Adventure);
			Trace.TraceInformation("Adventure triggered =====> " + adventureDelta);
			AdventureCommonDTO adventureDto = common.AdventureCommon;
			AdventureQuestController adventureController = SlotsMetaControllers.GetInstance().AdventureController;
			adventureController.UpdateAdventure(adventureDto);
		}
	}

	public static void TriggerQuestStatesEvents(Common common)
	{
		if (common.QuestStates != null)
		{
			SlotsQuestController questController = SlotsMetaControllers.GetInstance().SlotsQuestController;
			questController.UpdateQuests(common.QuestStates);
		}
	}

	public static void TriggerTreasureHuntTriggerEvents(Common common)
	{
		if (common.TreasureTrigger != null)
		{
			// Same pattern as adventure, but the controller also receives the balances along with
			// the trigger.
			decimal treasureHuntDelta = common.Balances.GetDeltaTotal(DeltaCurrencyType.Credits, DeltaReason.Treasure);
			Trace.TraceInformation("Treasure Hunt triggered =====> " + treasureHuntDelta);
			TreasureHuntController treasureController = SlotsMetaControllers.GetInstance().TreasureHuntController;
			treasureController.SetCurrentTrigger(common.TreasureTrigger, common.Balances);
		}
	}

	public static void TriggerJourneySummaryEvents(Common common)
	{
		if (common.JourneySummary != null)
		{
			JourneyManager.GetInstance().setInfoModel(common.JourneySummary);
		}
	}
	public static void TriggerProgressiveEvents(Common common)
	{
		if (common.Jackpots3 != null)
		{
			SlotsMetaControllers.GetInstance().SlotsProgressiveController.setProgressiveData(common.Jackpots3, false);
		} 
	}
	public static void TriggerGambleEvents(Common common)
	{
		if (common.GambleTrigger != null)
		{
			DorveRo.Meta.Gamble.GambleManager.GetInstance().SetGambleTrigger(common.GambleTrigger);
		} 
	}
	/// <summary>
	/// Triggers important events that coincide with common items.
	/// These events can be used elsewhere to trigger global notifications.
	/// </summary>
    #region Event Triggers

	/// <summary>
	/// Triggers an inform of balances event send all the balances back from this source
	/// for reconciliation
	/// </summary>
	public static void TriggerInformOfBalancesEvent(Common common)
	{
		// Forwarded with no null check, so OnBalancesUpdate listeners may receive null balances.
		InformOfBalancesUpdate(common, common.Balances);
	}

	/// <summary>
	/// Triggers an inform of unlocks event with all the new unlocks passed back from this source.
	/// </summary>
	public static void TriggerUnlocksEvents(Common common)
	{
		if (common.Unlocks != null)
		{
			InformOfNewUnlocks(common, common.Unlocks);
		}
	}

	public static void TriggerChallengeEvents(Common common)
	{		
		if (common.ChallengeProgress != null)
		{
			// A completed event takes precedence: listeners get the completed challenge's progress
			// plus the current progress, and no plain progress event fires. Nothing fires when
			// ChallengeProgress is null, even if a completed event is present.
			if (common.ChallengeCompletedEvent!= null)
			{
				EventManager.OnChallengeCompleted(common.ChallengeCompletedEvent.ChallengeProgress,common.ChallengeProgress);
			}
			else
			{	
				EventManager.OnChallengeProgress(common.ChallengeProgress);
			}
		}
	}

    /// <summary>
    /// Level up event, 
	/// </summary>
    public static void TriggerLevelUpEvent(Common common)
    {
        if (common.LevelUpEvent != null)
        {
            // Level info is stored before the events fire, so OnUpdatedUserLevel and
            // OnLevelUpStart listeners can read the new level from the progress manager.
            PlayerProgressManager.GetInstance().SetLevelInfo(common.LevelUpEvent);
			EventManager.OnUpdatedUserLevel(common.LevelUpEvent.Level);
            // Passes the LevelUp-tagged credit and loyalty deltas from Balances, which therefore
            // must be non-null when a level-up is present.
            EventManager.OnLevelUpStart(common.LevelUpEvent.Level, common.Balances.GetDeltaTotal(DeltaCurrencyType.Credits, DeltaReason.LevelUp), common.Balances.GetDeltaTotal(DeltaCurrencyType.Loyalty, DeltaReason.LevelUp));
        }
        // Sits outside the null check, so the loyalty accumulator is raised on every call, with or
        // without a level-up.
        EventManager.OnLoyaltyAccumulator(common.LoyaltyAccumulator, common.IsLoyaltyAvailable);
    }
	#endregion

	// Private Helpers =============================================================================

	/// <summary>
	/// Informs the modules of a balances update.
	/// </summary>
	/// <param name="common">Common dto.</param>
	/// <param name="newBalances">New balances.</param>
	private static void InformOfBalancesUpdate(Common common, Balances newBalances)
	{
		EventManager.OnBalancesUpdate(newBalances);
	}

	/// <summary>
	/// Informs the clients of new unlocks.
	/// </summary>
	/// <param name="common">Common dto.</param>
	/// <param name="newUnlocks">New unlocks.</param>
	private static void InformOfNewUnlocks(Common common, Unlocks newUnlocks)
	{
		// The progress manager receives common.Unlocks, the same object TriggerUnlocksEvents
		// passes as newUnlocks, and is updated before unlocked games are announced.
		SlotsPlayerProgressManager.GetInstance().UpdateUnlocks(common.Unlocks);
		EventManager.OnUnlockedGames(newUnlocks.Games);
	}
}
