using UnityEngine;
using System.Collections;
using DorveRo.Network.Models.Gamble;

namespace DorveRo.Meta.Gamble.RedBlackSuit
{
	public class RedBlackSuit_Game : GambleGame
	{
		private RedBlackSuit_Dialog gameDialog;

		/// <summary>
		/// Starts the base start routine without waiting for it, then loads the dialog
		/// asynchronously. The dialog is set up only once the callback runs; a failed load ends
		/// the game.
		/// </summary>
		public override IEnumerator coStartGambleGame(GambleTrigger trigger) 
		{
			yield return null;
			StartCoroutine(Base_GambleGame_coStartGambleGame(trigger));

			DialogManager.GetInstance().ShowDialogInAssetBundle(GambleManager.GetInstance().GetBundleForGambleGame(trigger.GambleGameName),
															    "Prefabs/RedBlackSuit_Dialog",
															    d => {
																	gameDialog = (RedBlackSuit_Dialog)d;
																	gameDialog.name = "RedBlackSuit_Dialog";
																	StartCoroutine(gameDialog.coInitWithTrigger((RedBlackSuit_GambleTrigger)trigger));
															    }, DialogManager.DialogTagEnum.None,
															    d => GambleManager.GetInstance().EndGambleGame());
		}

		/// <summary>
		/// The base end routine, which notifies the manager and destroys this object, runs only
		/// after the dialog is dismissed. If no dialog was created, it runs immediately.
		/// </summary>
		public override IEnumerator coEndGambleGame()
		{
			yield return null;
			if (gameDialog != null) {
				gameDialog.SetDismissedCallback(() => StartCoroutine(Base_GambleGame_coEndGambleGame()));
				gameDialog.OnClose(false);
			} else {
				StartCoroutine(Base_GambleGame_coEndGambleGame());
			}
		}

	}
}
