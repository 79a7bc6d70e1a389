/*
 * Drives Crystal Planet base-game spins on top of the framework spin controller. Opening either
 * resumes pending auto spins or unlocks the view. Displaying results lets the free spin controller
 * accumulate the result first and then runs the base display. Stopping halts the reels one at a
 * time, and the pay cycle is skipped when a planet choice bonus is pending.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRel.Framework;
using EvvaRel.Games.Garvetra.Common;
using UnityEngine;

using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;


namespace EvvaRel.Games.CrystalPlanet
{
    /// <summary>
    /// Crystal planet slots spin controller.
    /// </summary>
    public class CPSlotsSpinController : EvvaRel.Framework.SlotsSpinController
    {
        public override IEnumerator PlayOpeningAnimation()
        {
            yield return null;

            //CP: Skip PlayOpeningAnimation if coming from bonus game
            if (static_RESUME_AUTOSPIN_COUNT > 0)
            {
                // A positive static resume count restarts auto spins, and the view is not unlocked
                // in this branch.
                StartCoroutine(WaitBeforeRestartingAutoSpins());
            }
            else
            {
                EventManager.OnUnlockView();
            }
        }
			
		protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			// The free spin controller is optional. When it is present, it accumulates the result
			// first, and the base display waits for that to finish.
			if(SubView.GetSpinController<CPFreeSpinController>() != null)
				yield return StartCoroutine(SubView.GetSpinController<CPFreeSpinController>().Accumulate(spinResult));

			yield return StartCoroutine(Base_SlotsSpinController_DisplaySpinResults(spinResult));
		}

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			// Each reel's stop is started without waiting, so the reels stop in a stagger: reel i
			// begins stopping i × VariableReelStopTime after the first. reelsBySymbolIndex needs
			// at least slotReels.Length entries.
			for (var i = 0; i < slotReels.Length; i++)
			{
				var sr = slotReels[i];
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				SubView.SendStopAlert(i, reelsBySymbolIndex);

				yield return new WaitForSeconds(VariableReelStopTime);
			}
			// Waits for every reel to finish landing, because the per-reel stop coroutines were
			// not awaited.
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}

		public override IEnumerator SpinResultHelper(ISpinResult spinResult)
		{
            // If we have a spin bonus triggered, bail on the pay cycle.
            if ((spinResult as SpinResult).RSE != null)
            {
                if ((spinResult as SpinResult).RSE.DigBonusPlanetChoiceTriggered.Count > 0)
                {
                    yield break;
                }
            }

			yield return StartCoroutine(SubView.StartPaylineCycle(spinResult));
		}
    }
}
