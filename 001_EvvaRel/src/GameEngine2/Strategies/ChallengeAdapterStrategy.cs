/*
 * Fires challenge and journey summary events from the shared common model at setup, and opens the
 * challenge and tutorial dialogs from a named asset bundle.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;

using DorveRo.Network.Models;

namespace GameEngine2.Strategies
{
public class ChallengeAdapterStrategy : AChallengeAdapterStrategy
{
    public ChallengeAdapterStrategy() : base()
    {

    }

    #region IGE2ActionStrategy implementation

    public override IEnumerator Init()
    {
		// The common model lookup may return null or hold no Common data; in either case Init
		// triggers nothing.
		CommonModelStrategy commonModelStrategy = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true) as CommonModelStrategy;
		if(commonModelStrategy != null && 
		   commonModelStrategy.Common != null)
		{
			TriggerChallengeEvents(commonModelStrategy.Common);
		}

		yield return null;
    }

	/// <summary>
	/// Challenge events are triggered before journey summary events.
	/// </summary>
	protected void TriggerChallengeEvents(Common common)
	{
        TriggerCommonDtoEvents.TriggerChallengeEvents(common);
        TriggerCommonDtoEvents.TriggerJourneySummaryEvents(common);
	}

    #endregion
    
	public override void ShowChallengeDialog(string bundleName)
	{
		// The dialog is configured in the load callback: it is marked as in-game, set to pause the
		// game, pointed at the player's current challenge id, and told to disable this game by
		// name.
		DialogManager.GetInstance().ShowDialogInAssetBundle(bundleName, "prefabs/Dialogs/Challenges/StripChallengeDialog", (d) =>
		                                                    {
			StripChallengeDialog scd = d as StripChallengeDialog;
			scd.isInGame = true;
			scd.shouldPauseGame = true;
			scd.ShowChallengeDialogWithChallengeId(PlayerProgressManager.GetInstance().currentChallengeId);
			scd.DisableGame(GE2GameManager.GetInstance().GameName);
		}
		);
		
	}

	public override void ShowHelpDialog(string bundleName)
	{
		DialogManager.GetInstance().ShowDialogInAssetBundle(bundleName, "Prefabs/Dialogs/TutorialDialog", (d) =>
		                                                    {
		                                                    }
		);
	}
}
}
