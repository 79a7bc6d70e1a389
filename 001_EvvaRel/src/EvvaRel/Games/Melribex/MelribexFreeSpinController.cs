/*
 * Supplies the free-spin banner text and plays the Melribex free-spin doober effect from the
 * accumulator toward the accumulator symbol. The 2.5 second wait happens only when the effect
 * manager reports that it created the effect.
 */
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using System.Collections;

namespace EvvaRel.Games.Melribex
{
  public class MelribexFreeSpinController : AccumulatedFreeSpinController
  {
    public override string GetFreeSpinMessage()
    {
      return "3X pays in FREE SPIN Bonus";
    }

    public override IEnumerator DisplayFreeSpinDoober(ISpinResult spinResult)
    {
      // Defers the effect by one frame.
      yield return null;

      if (SlotsEffectsManager.GetInstance().CreateFreeSpinDooberEffect(freeSpinAccumulator.gameObject, SubView.getAccumulatorSymbolObj(spinResult),
        SlotsSubView.subviewToMainOffset + new Vector3(-60.0f, -30.0f, 0.0f), "Melribex", null))
      {
        yield return new WaitForSeconds(2.5f);
      }
    }
  }
}
