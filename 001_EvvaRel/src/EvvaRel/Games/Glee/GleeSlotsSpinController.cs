/*
 * Runs Glee's regular-play entry: Enter starts a coroutine that resets the HUD unless an autospin
 * resume is pending and keeps the lever disabled. It then plays the reel intros one after another
 * and shows the lever, finally either resuming autospins or re-enabling the lever. Stopping a spin
 * is handed to the subview and then waits until every reel has stopped.
 */
using System.Collections;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace EvvaRel.Games.Glee
{
    public class GleeSlotsSpinController : EvvaRel.Framework.SlotsSpinController
    {
		public override void Enter()
		{
			StartCoroutine(coEnter());
		}

		protected IEnumerator coEnter()
		{
			// Resets the view and spin button unless an auto-spin resume is pending; zero also
			// resets.
			if (static_RESUME_AUTOSPIN_COUNT <= 0)
			{
				EventManager.OnUnlockView();
				popsicle.Unlock();

				spinButton.SetTypeText(string.Empty);
				spinButton.SetSpinText("SPIN");
				spinButton.SetAmount(SubView.GetSpinCost());
			}
			spinButton.SetButtonEnabled(false);

			yield return new WaitForSeconds(MIN_SPIN_TIME);

			int reelIndex = 0;

			// Needs at least five reels; each intro starts 0.1 s after the previous one.
			while (reelIndex < 5)
			{
				StartCoroutine(slotReels[reelIndex].IntroAnimation());
				yield return new WaitForSeconds(.1f);
				reelIndex++;
			}

			yield return new WaitForSeconds(0.5f);

			// Here is where we show the arm lever.
			spinButton.GetComponent<HUDItem>().Show();

			if (static_RESUME_AUTOSPIN_COUNT > 0)
			{
				StartCoroutine(WaitBeforeRestartingAutoSpins());
			}
			else
			{
				spinButton.SetButtonEnabled(true);
			}
		}

		/// <summary>
		/// Awaits the subview's stop sequence, then polls until all reels report stopped.
		/// </summary>
		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
    }
}
