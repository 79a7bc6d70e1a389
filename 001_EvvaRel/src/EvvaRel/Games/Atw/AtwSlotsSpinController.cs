/*
 * Runs the base-game reels for this slot. It posts a message when the game opens. Before the
 * normal result display, it passes each result to the free-spin controller, when the subview has
 * one, so that controller can accumulate it. Reels stop one at a time in index order, and the
 * subview is alerted after each stop begins.
 */
using UnityEngine;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Atw
{
	public class AtwSlotsSpinController : SlotsSpinController
	{
		public override System.Collections.IEnumerator PlayOpeningAnimation()
		{
			popsicle.SetMessage("Travel to all 5 locations before days run out");
			yield return null;
		}
		
		protected override System.Collections.IEnumerator DisplaySpinResults(ISpinResult spinResult)
		{
			if (SubView.GetSpinController<AtwFreeSpinController>() != null)
			{
				yield return StartCoroutine(SubView.GetSpinController<AtwFreeSpinController>().Accumulate(spinResult));
			}
			yield return StartCoroutine(base.DisplaySpinResults(spinResult));
		}
		
		public override System.Collections.IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
		{
			for (int i = 0; i < slotReels.Length; i++)
			{
				SlotReel sr = slotReels[i];
				// The reel stop is not awaited, so stops overlap, each starting
				// VariableReelStopTime after the previous one. The final wait covers all of them.
				StartCoroutine(sr.StopSpin(reelsBySymbolIndex[i]));
				SubView.SendStopAlert(i,reelsBySymbolIndex);				
				yield return new WaitForSeconds(VariableReelStopTime);
			}
			yield return StartCoroutine(WaitForReelSpinCompletion());
		}
	}
}
