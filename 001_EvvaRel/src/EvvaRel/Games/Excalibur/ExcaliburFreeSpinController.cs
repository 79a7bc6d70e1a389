/*
 * Tailors the accumulated free spin flow for this game. It returns fixed 2X payout strings and
 * aims the doober effect at a set offset from the subview.
 */
using System.Collections;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;

namespace EvvaRel.Games.Excalibur
{
    public class ExcaliburFreeSpinController : AccumulatedFreeSpinController
    {
        public override IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult)
        {
            // Waits one frame first. The 2.15 s pause follows only when the effect call returns
            // true; otherwise the coroutine ends right away.
            yield return null;

            if (SlotsEffectsManager.GetInstance().CreateFreeSpinDooberEffect(
                freeSpinAccumulator.gameObject, SubView.getAccumulatorSymbolObj(spinResult),
                SlotsSubView.subviewToMainOffset + new Vector3(-60f, -40f, 0f), SubView.GameName(),
                popsicle))
            {
                yield return new WaitForSeconds(2.15f);
            }
        }

        public override string GetFreeSpinPayoutValue()
        {
            return "2X PAYOUTS";
        }

        public override string GetFreeSpinMessage()
        {
            return "2X pays in FREE SPIN Bonus";
        }
    }
}
