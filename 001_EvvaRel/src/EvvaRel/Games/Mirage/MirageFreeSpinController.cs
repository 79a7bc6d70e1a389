/*
 * Supplies the Mirage free-spin texts and the doober effect that moves an accumulator symbol to
 * the free-spin accumulator.
 */
using System.Collections;
using EvvaRel.Framework;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.Mirage
{
	public class MirageFreeSpinController : AccumulatedFreeSpinController
	{
		public override string GetFreeSpinMessage()
		{
			return "2X pays in FREE SPIN Bonus";
		}

		public override string GetFreeSpinPayoutValue()
		{
			return "2X PAYOUTS";
		}

		public override IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult)
		{
            // Waits one frame first; the 1.5-second wait runs only when the effect manager reports
            // it created an effect.
            yield return null;
			if(SlotsEffectsManager.GetInstance().CreateFreeSpinDooberEffect(this.freeSpinAccumulator.gameObject, SubView.getAccumulatorSymbolObj(spinResult), SlotsSubView.subviewToMainOffset, "Mirage", null))
			{
				yield return new WaitForSeconds(1.5f);
			}
		}
	}
}
