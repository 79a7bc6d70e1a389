/*
 * Drives the base-game spin cycle: opening animation, reel start, reel stop, result display and
 * free-spin triggers. Results go first to the free-spin controller to accumulate, when the subview
 * has one, and are then shown by the base display. A triggered instant free-spin component plays
 * its sound and highlights, records its count in freeSpinsGiven and starts free spins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvvaRel.Framework;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EvvaRel.Games.ValraVex
{
    public class ValraVexSlotsSpinController : SlotsSpinController
    {
        
        /// <summary>
        /// When true, the next PlayOpeningAnimation clears it and returns early, without resuming
        /// auto-spins or unlocking the view.
        /// </summary>
        public bool willGoIntoFS;
        protected List<int> freeSpinsGiven = new List<int>();

        public override IEnumerator PlayOpeningAnimation()
        {
            yield return null;

            if (willGoIntoFS)
            {
                willGoIntoFS = false;
                yield break;
            }
            // Pending auto-spins restart after a wait; otherwise the view is unlocked.
            if (static_RESUME_AUTOSPIN_COUNT > 0)
            {
                StartCoroutine(WaitBeforeRestartingAutoSpins());
            } else
            {
                EventManager.OnUnlockView();
            }
        }

        protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            if (SubView.GetSpinController<ValraVexFreeSpinController>() != null)
            {
                yield return StartCoroutine(SubView.GetSpinController<ValraVexFreeSpinController>().Accumulate(spinResult));
            }
            yield return StartCoroutine(Base_SlotsSpinController_DisplaySpinResults(spinResult));
        }

        public override IEnumerator HandleBonusResult(ISpinResult spinResult)
        {
                 yield return null;
                
                 foreach (ISlotsModelComponent component in spinResult.BonusComponents)
                {
                     if (component is InstantFreeSpinsSpinResult && ((SlotsBonusComponent)component).HasTriggered())
                    {
                        InstantFreeSpinsSpinResult fsComponent = (InstantFreeSpinsSpinResult)component;
                        SubView.handleFreeSpinInstantSound();
                        yield return StartCoroutine(SubView.coHandleBonusHighlights(spinResult));
                        yield return new WaitForSeconds(0.6f);

                        // One entry is appended per trigger, so several triggers leave several
                        // counts in the list.
                        freeSpinsGiven.Add(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins);
                        yield return StartCoroutine(BeginFreeSpins(fsComponent.FreeSpinsTriggerInstant.NumFreeSpins));
                       
                    }             
                    
                }
        }
        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            // Waits for the subview to stop the reels at the given symbol indices, then waits for
            // every reel to finish.
            yield return StartCoroutine(SubView.StopSpin(reelsBySymbolIndex, spinResult));
            yield return StartCoroutine(WaitForReelSpinCompletion());     
                     

        }


        protected override IEnumerator SpinHelper()
        {
            resultIndex++;

            yield return StartCoroutine(SubView.coKillPaylineCycle());

            // Reels are primed, then held for just over 0.3 seconds of frame time before they all
            // start at one speed.
            foreach (SlotReel sr in slotReels)
            {
                sr.PrimeReel();
            }

            float dtime = Time.deltaTime;
            float elapsedTime = 0f;


            // Adds Time.deltaTime once per frame; at 60 fps, roughly 19 frames pass before
            // elapsedTime exceeds 0.3.
            while (elapsedTime <= 0.3f)
            {
                yield return null;
                dtime = Time.deltaTime;
                elapsedTime += dtime;
            }


            foreach (SlotReel sr in slotReels)
            {
                sr.ReelSpeed = 7000;
                sr.Spin();
            }
        }
    }
}
