/*
 * Drives paid-spin reels for this slot, adding a free-spin accumulation step before the usual
 * result display and staggering the reel stops.
 */
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;

namespace EvvaRel.Games.VALRALIN
{
	public class VALRALINSlotsSpinController : SlotsSpinController
	{
		public VALRALINSlotsSpinController()
		{
		}

		public override IEnumerator PlayOpeningAnimation()
		{
			// No opening animation; it only yields one frame.
			yield return null;
		}

		protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			// Accumulation runs only when a free-spin controller is registered, and the pause
			// lasts one second per accumulated symbol, so 3 symbols wait 3 seconds.
			if (SubView.GetSpinController<VALRALINFreeSpinController>() != null)
			{
				yield return StartCoroutine(SubView.GetSpinController<VALRALINFreeSpinController>().Accumulate(spinResult));
				if ((spinResult as SpinResult).BonusAccumulatedSymbols > 0)
				{
					yield return new WaitForSeconds(((spinResult as SpinResult).BonusAccumulatedSymbols));
				}
			}
			
			yield return StartCoroutine(Base_SlotsSpinController_DisplaySpinResults(spinResult));
		}


		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			for (int reelIter = 0; reelIter < slotReels.Length; reelIter++)
			{
				SlotReel sr = slotReels[reelIter];

				// Each reel's stop is started without waiting, and the next reel follows after
				// VariableReelStopTime, so reels stop one after another in index order.
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[reelIter]));

				SubView.SendStopAlert(reelIter, reelsBySymbolIndex);

				yield return new WaitForSeconds(VariableReelStopTime);
			}

			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
	}
}
