/*
 * Runs the base-game spin presentation for this slot: the entry sequence, reel stops with bonus
 * anticipation, the win display, and the handoff to bonus handling and auto spins. StopSpin and
 * DisplaySpinResults treat SubView as a MirageWildlifeSlotsSubView and rely on its
 * SpinCompleteHandler. That handler's bonus handling can swap the current spin controller partway
 * through a result. Whether auto spins resume after entry depends on a static counter on
 * SlotsSpinController.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using EvvaRel.Games.MirageWildlife;

namespace EvvaRel.Games.MirageWildlife
{
    public class MirageWildlifeSlotsSpinController : SlotsSpinController
    {
        #region Constants
        /// <summary>
        /// This symbol name is passed to the sub view when the bonus animators start at the end of
        /// StopSpin.
        /// </summary>
        private const string FSSymbolName = "BONUS";

        /// <summary>
        /// Added upward to a reel's position to place its anticipation effect above the reel.
        /// </summary>
        protected const float ANTICIPATION_OFFSET_Y = 600.0f;
		#endregion

		/// <summary>
        /// Constructor for SlotsSpinController.
        /// </summary>
        public MirageWildlifeSlotsSpinController() : base()
        {
        }

		#region Properties
        protected override bool SlamStopEnable
        {
            get
            {
                return true;
            }
        }
        #endregion

		#region Public Static Methods
        /// <summary>
        /// Static method that returns whether or not the auto spins
        /// will be resumed afeter returning to this SpinController instance.
        /// </summary>
        /// <returns>True if auto spins will resume, false otherwise.</returns>
        public static bool WillResumeAutoSpin()
        {
            // A positive count on the shared counter means coEnter will restart auto spins instead
            // of unlocking the button.
            return SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0;
        }
		#endregion

		#region Public Methods
        /// <summary>
        /// Wrapper method that will initialize all of the necessary
        /// variables and starts the coroutine.
        /// </summary>
        public override void Enter()
        {
            // Returns as soon as the coroutine starts, and the intro continues over later frames.
            this.StartCoroutine(this.coEnter());
        }
        #endregion

		#region Protected Methods
        /// <summary>
        /// Coroutine that prepares the spin button and plays the reel intro animations.
        /// </summary>
        protected IEnumerator coEnter()
        {
            EventManager.OnUnlockView();
            popsicle.gameObject.SetActive(true);
            this.spinButton.SetTypeText(string.Empty);
            this.spinButton.SetSpinText("SPIN");
            this.spinButton.SetAmount(this.SubView.GetSpinCost());
            // The button stays disabled through the whole intro, so no spin can start while the
            // reels animate.
            this.spinButton.SetButtonEnabled(false);
            yield return new WaitForSeconds(1.0f);
            // The five reel intros start 0.1 s apart. With the waits before and after, the button
            // appears about 2 s after entry (1.0 + 5 × 0.1 + 0.5).
            for (int reelIndex = 0; reelIndex < 5; reelIndex++)
            {
                this.StartCoroutine(this.slotReels[reelIndex].IntroAnimation());
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(0.5f);

            this.spinButton.GetComponent<HUDItem>().Show(0.25f);
            // While auto spins are resuming, the popsicle stays locked and the button stays
            // disabled.
            if (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0)
            {
                this.StartCoroutine(this.WaitBeforeRestartingAutoSpins());
            }
            else
            {
                this.popsicle.Unlock();
                this.spinButton.SetButtonEnabled(true);
            }
        }

        /// <summary>
        /// Custom overrideable coroutine that will be called after the spin is complete.
        /// </summary>
        /// <param name="spinResult">Current spinResult model.</param>
        public override IEnumerator SpinResultHelper(ISpinResult spinResult)
        {
            yield return StartCoroutine(this.Base_SlotsSpinController_SpinResultHelper(spinResult));
        }

        public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            int bonusSymbols = 0, bonusInReel = 0;
            List<Vector2> bonusList = new List<Vector2>();
            MirageWildlifeSlotsSubView mySubview = (MirageWildlifeSlotsSubView)SubView;
            // Passed by ref so the sub view may replace spinResult. Every later read of spinResult
            // in this method sees the repacked result, and the reels stop on reelSymbols rather
            // than on the parameter.
            int[][] reelSymbols = mySubview.RepackReelSymbols(ref spinResult);
            mySubview.ClearVolcanos();
            for (int i = 0; i < this.slotReels.Length; i++)
            {
                SlotReel sr = this.slotReels[i];
                // Only the first bonus symbol in a reel is recorded, so bonusSymbols counts reels
                // that hold a bonus, not symbols.
                for (int j = 0; j < this.SubView.getVisibleSymbolsPerReel(); j++)
                {
                    if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusInReel = 1;
                        bonusList.Add(new Vector2(i, j));
                        break;
                    }
                }
                // The test runs before the current reel is added to the count, so anticipation
                // applies to each reel after two earlier reels have shown a bonus. The last reel
                // and slam stops never get it. With five reels and bonuses on reels 0 and 1, reels
                // 2 and 3 each wait 2 s with a hit or fail effect, and reel 4 stops normally.
                if (bonusSymbols > 1 && i != this.slotReels.Length - 1 && !StopReels)
                {
                    Vector3 pos = sr.transform.position + (ANTICIPATION_OFFSET_Y * Vector3.up);
                    if (bonusInReel > 0)
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
                    }
                    else
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
                    }
                    yield return new WaitForSeconds(2.0f);
                }
                bonusSymbols += bonusInReel;
                bonusInReel = 0;
                // Each reel stops on its own coroutine without being awaited. The loop only spaces
                // the next stop: 0.3 s after the last reel and VariableReelStopTime otherwise.
                this.StartCoroutine(sr.StopSpin(reelSymbols[i]));
                SubView.SendStopAlert(i, reelsBySymbolIndex);
                if (this.slotReels.Length - 1 == i)
                {
                    yield return new WaitForSeconds(0.3f);
                }
                else
                {
                    yield return new WaitForSeconds(VariableReelStopTime);
                }
            }
            yield return this.StartCoroutine(this.WaitForReelSpinCompletion());
            // Three or more reels with a bonus symbol start the bonus animators, and only after
            // all reels have finished.
            if (bonusList.Count > 2)
                mySubview.ActivateAnimators(bonusList, FSSymbolName);
        }

        public override void Exit()
        {
            if (IsAutoSpinMode())
            {
                this.StopAutoSpin(true);
                this.EndAutoSpins();
            }
        }
        #endregion

		#region Private Methods
        /// <summary>
        /// Coroutine that will display all of the wins.
        /// </summary>
        /// <param name="spinResult">Current spin result model.</param>
        /// <returns></returns>
        protected override IEnumerator DisplaySpinResults(ISpinResult spinResult)
        {
            // When the accumulation controller exists, its free spin accumulation finishes before
            // anything else is shown.
            if (SubView.GetSpinController<AccumulatedFreeSpinController>() != null)
            {
                yield return StartCoroutine(SubView.GetSpinController<AccumulatedFreeSpinController>().FreeSpinAccumulation(spinResult));
            }
            // The popsicle, idle messages and view unlock are handled here only outside a blocking
            // bonus and auto spin mode.
            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !this.IsAutoSpinMode())
            {
                if (!MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
                {
                    this.popsicle.Unlock();
                }
                if (spinResult.TotalPayout == 0)
                {
                    SubView.StartCoroutine("LoopIdleMessages");
                }
                else
                {
                    this.popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
                }
                // The view stays locked when a bonus game or a progressive win is about to take
                // over.
                if (!SubView.SpinCompleteHandler.willEnterBonusGame && !MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
                {
                    EventManager.OnUnlockView();
                }
            }
            this.SetSpinning(false, spinResult);

            if (spinResult.TotalPayout > 0)
            {
                // The offset is recalculated before payline wins are shown, and wins are shown
                // only for a non-zero payout.
                this.SubView.CalculateOffset();
                yield return this.StartCoroutine(this.SubView.ShowAllPaylineWin(spinResult));
            }

            if (!SubView.SpinCompleteHandler.blockingBonusInProgress &&
                    !this.IsAutoSpinMode() &&
                    !MetaControllers.GetInstance().ProgressiveController.progressiveWonOnSpin())
            {
                this.spinButton.SetButtonEnabled(true);
            }

            // Bonus handling runs after the win display and may change
            // SubView.CurrentSpinController, which the check below depends on.
            yield return this.StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));
            if (SubView.CurrentSpinController is MirageWildlifeSlotsSpinController)
            {
                // Auto spins end before the completion events fire, so AutoSpin further down runs
                // only while the mode is still active.
                if (this.IsAutoSpinMode() && (this.willExitAutoSpinMode || this.remainingAutoSpinCount <= 0))
                {
                    this.EndAutoSpins();
                }

                SlotsEventManager.OnSpinComplete(spinResult);
                EventManager.OnWagerComplete();

                if (!this.IsAutoSpinMode())
                    this.spinButton.SetSpinText("SPIN");

                yield return this.StartCoroutine(this.SpinResultHelper(spinResult));

                if (this.IsAutoSpinMode())
                {
                    this.AutoSpin();
                }
            }
            else
            {
                // If bonus handling gave control to a controller of another type, the completion
                // events and the next auto spin are skipped.
                Trace.TraceWarning("Other controller still in effect.");
            }
        }
        #endregion
    }
}
