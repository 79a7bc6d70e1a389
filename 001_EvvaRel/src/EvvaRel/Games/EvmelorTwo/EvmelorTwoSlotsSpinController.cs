/*
 * Runs the normal-spin entry sequence for this game after the base SlotsSpinController. It shows
 * the SPIN label and unlocks the view unless an auto-spin resume is pending, then slides the reels
 * in one by one and shows the spin button. Reel stopping is handed to the subview.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using EvvaRel.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using Object = UnityEngine.Object;

namespace EvvaRel.Games.EvmelorTwo
{
    public class EvmelorTwoSlotsSpinController : SlotsSpinController
    {
        public override void Enter()
        {
            StartCoroutine(coEnter());
        }

        protected IEnumerator coEnter()
        {

            // True when the count is zero or less, so the normal SPIN label and unlock happen in
            // every case except a pending auto-spin resume.
            if (static_RESUME_AUTOSPIN_COUNT <= 0)
            {
                EventManager.OnUnlockView();
                popsicle.Unlock();

                spinButton.SetTypeText(String.Empty);
                spinButton.SetSpinText("SPIN");
                spinButton.SetAmount(SubView.GetSpinCost());
            }

            // Disabled in every case while the reels animate in; it is re-enabled at the end
            // unless auto-spins resume instead.
            spinButton.SetButtonEnabled(false);

            //pagination in
            yield return new WaitForSeconds(1f);

            //reels movin in
            for (int reelIndex = 0; reelIndex < 5; reelIndex++)
            {
                StartCoroutine(slotReels[reelIndex].IntroAnimation());
                yield return new WaitForSeconds(.1f);
            }

            yield return new WaitForSeconds(.5f);

            // spin button in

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
		/// The subview stops the reels itself; this override then waits until every reel reports
		/// stopped.
		/// </summary>
		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
            yield return StartCoroutine(WaitForReelSpinCompletion());
        }

    }
}
