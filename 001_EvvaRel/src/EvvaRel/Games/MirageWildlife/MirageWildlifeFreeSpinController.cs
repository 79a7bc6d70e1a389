/*
 * Drives the free-spin round of the MirageWildlife slot, in which a chosen animal acts as wild, on
 * top of ChoiceBasedAccumFreeSpinController. Initialize loads the known choices from the slots
 * state, and PlayOpeningAnimation switches to free-spin reel strips and, a second later, starts
 * BeginFreeSpins with the remaining count. Each SendFreeSpinRequest asks the server for a spin,
 * decrements the count and starts the reels. The reply flows through HandleFreeSpinResult,
 * HandleSpinResult, StopSpin and DisplaySpinResults, then either requests the next spin or runs
 * EndFreeSpins. Free-spin mode, the remaining count and the running win total are shared fields
 * these steps read and update, and Exit restores the normal reel strips.
 */
namespace EvvaRel.Games.MirageWildlife
{
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

	using EvvaRel.Framework;

    using DorveRo.Analytics;
    using EvvaRel.Audio;

	public class MirageWildlifeFreeSpinController : ChoiceBasedAccumFreeSpinController
	{
		/// <summary>
		/// Vertical offset added above the fourth reel's world position to place the anticipation
		/// effect; serialized so it can be set per instance.
		/// </summary>
		[SerializeField] protected float ANTICIPATION_OFFSET_Y = 600f;
		
		/// <summary>
		/// Symbol name passed to ActivateAnimators when three or more reels show a bonus symbol.
		/// </summary>
		private const string FSSymbolName = "fsBONUS";

		/// <summary>
		/// Order matters: currentChoice is matched against these ordinals in GetFreeSpinMessage and
		/// converted to a name in UpdateWildAnimal, so reordering changes which animal a choice
		/// selects.
		/// </summary>
		private enum FreeSpinWilds
		{
			DOLPHIN,
			TIGER,
			MACAW
		}

		// ============================
		// PUBLIC FUNCTIONS
		// ============================
		protected override bool HasMultiplierPayout
        {
            get
            {
                return false;
            }
        }

		public override IEnumerator PlayOpeningAnimation()
		{
			// Waits one frame, then sets free-spin strips and reel mode. The delayed restart is
			// started rather than yielded, so this animation returns at once.
			yield return null;
            (SubView as MirageWildlifeSlotsSubView).AssignReelStrips(ReelStripType.FREESPIN_REELS);
           	UpdateReelMode(true);

           	StartCoroutine(WaitBeforeRestartingFreeSpins());
        }

		public override void Initialize(SlotsSubView subview, DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State slotsState)
        {
            // After the base setup, SubView is narrowed to this game's sub view; the cast throws
            // for any other sub view type.
            base.Initialize(subview, slotsState);
            SubView = (MirageWildlifeSlotsSubView)subview;

			// The state must be this game's; any other state, or none, throws on the next line.
			State mirageWildlifestate = slotsState as State;
			// When the state carries known selections, their keys fill the choices array in the
			// dictionary's enumeration order, and the view is locked with the free-spin dialog
			// flagged to show; with no selections nothing changes.
			if(mirageWildlifestate.KnownSelections != null)
			{
				choices = new string[mirageWildlifestate.KnownSelections.Count];
				int i=0;
				foreach (string choice in mirageWildlifestate.KnownSelections.Keys)
                {
					choices[i] = choice;
					i++;
                }

				EventManager.OnLockView(true);
				showFSDialog = true;
			}
        }

		private void OnSuppressionQueueDrained()
		{
			// Sets the flag that DrainSuppressionQueueHelper polls each frame.
			suppressionQueueDrained = true;
		}

		public void Activate()
		{
			// Caches the sub view's reels, popsicle and spin button into the fields that Spin,
			// SpinHelper, StopSpin, DisplaySpinResults and BeginFreeSpins read.
			slotReels = SubView.SlotReels;
			popsicle = SubView.GetPopsicle();
			spinButton = SubView.spinButton;
		}

		public override IEnumerator SpinResultHelper(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
			// Returns after one frame; DisplaySpinResults and HandleFreeSpinResult still run it as
			// their last step.
			yield return null;
        }

		public void SetSpinning(bool spinEnabled, ISpinResult spinResult = null)
        {
            isSpinning = spinEnabled;
            if (spinEnabled)
            {
                // The recorded start time lets HandleSpinResult hold each spin for at least one
                // second.
                spinStartTime = Time.time;
            }
        }

        public bool IsSpinning()
        {
            return isSpinning;
        }

        public void SetNormalSpinButton()
        {
            // Restores the regular button: no type text, a SPIN label and the sub view's spin
            // cost, replacing what UpdateRemainingFreeSpins showed.
            SubView.spinButton.SetTypeText(string.Empty);
			SubView.spinButton.SetSpinText("SPIN");
			SubView.spinButton.SetAmount(SubView.GetSpinCost());
		}

        public void SpinButtonPressed()
        {
        }

        public void Spin()
        {
            // Marks the spin start, locks the view, suppresses popups and raises the spin and
            // wager events before the reels move; popups stay suppressed until
            // DrainSuppressionQueueHelper releases them.
            SetSpinning(true, null);
            SubView.OnSpinStart();
            EventManager.OnLockView(true);

            EventManager.OnSuppressPopup(true);
            SlotsEventManager.OnSpinStart();
            EventManager.OnWagerStart();

            // Stops the idle message loop so the wild-animal message from GetFreeSpinMessage stays
            // on the popsicle.
            SubView.StopCoroutine("LoopIdleMessages");
            popsicle.SetMessage(GetFreeSpinMessage());

            StartCoroutine(SpinHelper());
            StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
        }

        private IEnumerator SpinHelper()
        {
            // Waits for the payline display to stop, primes every reel, holds about half a second,
            // then spins all reels together.
            yield return StartCoroutine(SubView.coKillPaylineCycle());

            foreach (SlotReel sr in slotReels)
            {
                sr.PrimeReel();
            }

            float dtime = Time.deltaTime;
            float elapsedTime = 0.0f;
            while (elapsedTime <= 0.5f)
            {
                yield return null;

                dtime = Time.deltaTime;
                elapsedTime += dtime;
            }

            foreach (SlotReel sr in slotReels)
            {
                sr.Spin();
            }
        }

        protected Coroutine DrainSuppressionQueue()
        {
            return StartCoroutine(DrainSuppressionQueueHelper());
        }

        protected IEnumerator DrainSuppressionQueueHelper()
        {
            // The flag is read before suppression is lifted. With nothing pending it starts true
            // and the loop never waits; otherwise the loop waits until OnSuppressionQueueDrained
            // sets it.
            suppressionQueueDrained = !(GlobalEventManager.GetInstance().SupressedEventsPending());
            EventManager.OnSuppressPopup(false);

            while (!suppressionQueueDrained)
            {
                yield return null;
            }
        }

		public override IEnumerator StopSpin(int[][] reelsBySymbolIndex, ISpinResult spinResult)
        {
            // Only free-spin results are accepted; the cast throws for any other ISpinResult.
            FreeSpinResult FResult = (FreeSpinResult)spinResult;

			MirageWildlifeSlotsSubView mySubview = (MirageWildlifeSlotsSubView)SubView;

			// The padded result is repacked into the columns each reel stops on, while the bonus
			// scan below reads the unpadded spinResult grid.
			int[][] reelSymbols = mySubview.RepackReelSymbols(FResult.ReelsBySymbolIndex, FResult.SpinResultPaddingBefore, FResult.SpinResultPaddingAfter);

            List<Vector2> bonusList = new List<Vector2>();
			mySubview.ClearVolcanos();

            //Call Stop on each reel with a 0.3 second delay between each.
            for (int i = 0; i < slotReels.Length; i++)
            {
                SlotReel sr = slotReels[i];

                for (int j = 0; j < SubView.getVisibleSymbolsPerReel(); j++)
                {
                    // Records at most one bonus position per reel, the first visible row with a
                    // card bonus, so bonusList counts reels that show a bonus.
                    if (SubView.IsCardBonus(spinResult.ReelsBySymbolIndex[i][j]))
                    {
                        bonusList.Add(new Vector2(i, j));
                        break;
                    }
                }

                //Anticipation active on 4 reel
                if (i == 3)
                {
                    Vector3 pos = sr.transform.position + (Vector3.up * ANTICIPATION_OFFSET_Y);
                    // A hit anticipation plays when the bonus will occur, a fail anticipation when
                    // the bonus is only in the middle reels; either adds a 2-second pause before
                    // the fourth reel stops.
                    if (SubView.BonusWillOccur(spinResult))
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_HIT;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(true, SubView.GameName(), pos);
                        yield return new WaitForSeconds(2f);
                    }
                    else if (SubView.BonusInMidReels(spinResult))
                    {
                        sr.anticipationState = SlotReel.AnticipationState.ANTICIPATION_FAIL;
                        SlotsEffectsManager.GetInstance().CreateAnticipationEffect(false, SubView.GameName(), pos);
                        yield return new WaitForSeconds(2f);
                    }
                }

                // Each stop runs as its own coroutine, so the 0.3-second gap staggers when stops
                // begin rather than waiting for each to finish.
                StartCoroutine(sr.StopSpin(reelSymbols[i]));
                SubView.SendStopAlert(i, reelsBySymbolIndex);

                yield return new WaitForSeconds(.3f);
            }

            //Wait for all reels to stop before continuing
            yield return StartCoroutine(WaitForReelSpinCompletion());

            // Bonus symbols on reels 0, 2 and 4 give a count of 3 and trigger the animation; two
            // reels do not.
            if (bonusList.Count > 2)
            {
                mySubview.ActivateAnimators(bonusList, FSSymbolName);
            }
        }

		//Used to determin when all reels have stopped spinning
		public IEnumerator WaitForReelSpinCompletion()
        {
            bool allReelsStopped = false;

            while (!allReelsStopped)
            {
                // Yields first so at least one frame passes, then checks every reel each frame
                // until none reports spinning.
                yield return null;

                allReelsStopped = true;

                for (int i = 0; i < slotReels.Length; i++)
                {
                    SlotReel sr = slotReels[i];
                    if (sr.isSpinning)
                    {
                        allReelsStopped = false;
                    }
                }
            }
        }

        public bool IsFreeSpinMode()
        {
            return freespinMode;
        }

        public void SetFreeSpinMode(bool isFreeSpinMode)
        {
            freespinMode = isFreeSpinMode;
        }

		private IEnumerator WaitBeforeRestartingFreeSpins()
        {
            yield return new WaitForSeconds(1.0f);
            RestartFreeSpins();
        }

        public void SendFreeSpinRequest()
        {
            // Arguments are evaluated before the decrement below, so with 10 spins left the server
            // is sent 10 and the button then shows 9.
            DotNetMobileServer.GetInstance().Slots_FreeSpin(
                SubView.GameName(),
                requiredFreeSpinWager,
                remainingFreeSpinCount,
                freeSpinsGiven.ToArray(),
                delegate(ISpinResult spinResult)
                {
                    if (spinResult.ShouldTriggerCommonEvents)
                    {
                        TriggerCommonDtoEvents.TriggerAllEvents(spinResult.Common);
                    }

                    // The reply is stored as the latest result and applied to the metadata's
                    // SlotsState if present, before HandleFreeSpinResult plays it out.
                    SubView.mostRecentResult = spinResult;

                    State s = (State)SubView.metaData.GetState("SlotsState");
                    if (null != s)
                    {
                        s.ApplySpinResult(spinResult);
                    }

                    StartCoroutine(HandleFreeSpinResult(spinResult));
                },
                delegate
                {
                }, SubView.GameID);

            UpdateRemainingFreeSpins(--remainingFreeSpinCount);
            // The reels start spinning while the request is pending; HandleSpinResult later stops
            // them on the returned symbols.
            Spin();

				UniversalAnalyticsManager.Instance.LogEventWithParameters(
			        ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_FreeSpin),
			        new Dictionary<string, string>()
			        {
						{ "st2", SubView.GameID },
                        { "v", "0" }
			        },
			        null
			    );
        }

		/// <summary>
		/// Converts currentChoice to its FreeSpinWilds name, e.g. 1 becomes TIGER; a value outside
		/// 0 to 2 is passed as its number text.
		/// </summary>
		protected void UpdateWildAnimal()
		{
			(SubView as MirageWildlifeSlotsSubView).UpdateWildAnimal((((FreeSpinWilds)currentChoice).ToString()));
		}

		public override IEnumerator BeginFreeSpins(int freespins)
        {
            SubView.ClearPayLines(true);

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());


            // A call made outside free-spin mode sets up the round; calls made during it, such as
            // for extra spins, only add to the remaining count and show the extra-spins text.
            if (!IsFreeSpinMode())
            {
                State s = (State)GameManager.GetInstance().GetMetaData().GetState("SlotsState");

                EventManager.OnLockView(true);
                // Set rather than added, so a new round starts from exactly the awarded number.
                remainingFreeSpinCount = freespins;
                spinButton.SetButtonEnabledWithColor(false, SpinButtonBase.COLOR_FREESPIN);

                UpdateRemainingFreeSpins(freespins);

                SetFreeSpinMode(true);
				UpdateWildAnimal();
                // The progressive display is hidden for the round and shown again in EndFreeSpins.
                if(MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
                {
                    MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
                }

                yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());
                SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameID, true);
                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText(string.Empty, freespins.ToString() + " FREE SPINS!", .7f, .7f, 3.5f));
                
				// A round awarded zero spins goes straight to EndFreeSpins instead of requesting a
				// spin.
				if (remainingFreeSpinCount > 0)
                {
                    SendFreeSpinRequest();
                }
                else
                {
                    StartCoroutine(EndFreeSpins());
                }
            }
            else
            {
                //Accumulate free spins into exisintg string and message user in free spin tally effect
                remainingFreeSpinCount += freespins;

                SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame(SubView.GameID), 
                                                            SoundList.MirageWildLife_extra_freespins,
                                                            0.5f, 0.0f, false, true);

                yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coCreateFreeSpinText("+" + freespins.ToString(), "MORE FREE SPINS", .7f, .7f, 3.5f));

            }

            yield return null;
        }

        private void RestartFreeSpins()
        {
            // Re-enters BeginFreeSpins with the current remaining count as the award; reached
            // after the opening animation's one-second delay.
            SubView.spinButton.SetColor(SpinButtonBase.COLOR_FREESPIN);
            StartCoroutine(BeginFreeSpins(remainingFreeSpinCount));
        }

        public override IEnumerator EndFreeSpins()
        {
            State s = (State)GameManager.GetInstance().GetMetaData().GetState("SlotsState");
            GameObject transRootGO = new GameObject();
            transRootGO.transform.parent = SubView.viewAnchors.middleCenter.transform;
            transRootGO.transform.localPosition = Vector3.zero;

            // Stops the music and plays the rollup sound while the round's total is shown.
            SoundManager.GetInstance().StopMusic();
            SoundManager.GetInstance().PlaySoundEffect(ConfigManager.Config.GetBundleForGame("MirageWildlife"), SoundList.MirageWildLife_freespin_rollup, 0.5f, 0.0f, false, true);

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());

            // The result screen gets the accumulated freeSpinWinTotal and whether an autospin
            // count is waiting to resume, and stays for 4 seconds.
            yield return StartCoroutine(SlotsEffectsManager.GetInstance().FreeSpinEffectsCtrller.coShowFreeSpinResult(freeSpinWinTotal, (SlotsSpinController.static_RESUME_AUTOSPIN_COUNT > 0), 4.0f));

            // Mode, win total and the given-spins list are reset here, so the next round starts
            // from zero.
            SetFreeSpinMode(false);


            yield return StartCoroutine(SlotsEffectsManager.GetInstance().WinCelebrationEffectsCtrller.coClearEffects());

            freeSpinWinTotal = 0;


            SlotsEffectsManager.GetInstance().TriggerFreeSpinEffects(spinButton.gameObject, SubView.GameName(), false);

			SubView.ClearPayLines(true);

            freeSpinsGiven = new System.Collections.Generic.List<int>();

            if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive())
			{
				MetaControllers.GetInstance().ProgressiveController.showProgressiveContainer();
			}
           
            // Unlocks the view, restarts idle messages and the popsicle and restores the SPIN
            // button before control returns to the spin state.
            EventManager.OnUnlockView();
            SubView.StartCoroutine("LoopIdleMessages");
            SubView.GetPopsicle().Unlock();

            SetNormalSpinButton();

            yield return StartCoroutine(SlotsEffectsManager.GetInstance().coClearAllEffects());

			SubView.SpinCompleteHandler.TransitionToState(SpinCompleteHandler.SpinState.SPIN);
        }

        /// <summary>
        /// Shows FREE SPINS with the count; called after each decrement so the button tracks the
        /// spins left.
        /// </summary>
        protected void UpdateRemainingFreeSpins(int remaining)
        {
			spinButton.SetTypeText("FREE");
			spinButton.SetSpinText("SPINS");
			spinButton.SetAmount(remaining);
        }

		public override string GetFreeSpinMessage()
        {
			// Matches currentChoice against the FreeSpinWilds ordinals; any other value shows the
			// extra-spins hint.
			switch (currentChoice)
            {
				case ((int)FreeSpinWilds.DOLPHIN):
					return "DOLPHIN is WILD!";

				case ((int)FreeSpinWilds.TIGER):
					return "TIGER is WILD!";

				case ((int)FreeSpinWilds.MACAW):
					return "MACAW is WILD!";

				default:
					return "3 BONUS wins MORE FREE SPINS!";
            }
        }

		public override IEnumerator HandleSpinResult(ISpinResult spinResult)
        {
            // Wins are logged as progressive wins when the progressive controller reports
            // qualification, otherwise as reel wins; a zero payout logs nothing.
            if (spinResult.TotalPayout > 0)
            {
                if(MetaControllers.GetInstance().ProgressiveController.progressiveIsQualified())
                {
                    UniversalAnalyticsManager.Instance.LogEventWithParameters(
                        ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWinProgressive),
                        new Dictionary<string, string>()
                        {
                            { "st2", SubView.GameID },
                            { "v", spinResult.TotalPayout.ToString() }
                        },
                        null
                    );
                }
                else
                {
                    UniversalAnalyticsManager.Instance.LogEventWithParameters(
                        ConfigManager.GetAnalytics<SlotsAnalyticsConfig>().GetSlotsTrackingEvent(TrackingSlots.Slots_ReelWin),
                        new Dictionary<string, string>()
                        {
                            { "st2", SubView.GameID },
                            { "v", spinResult.TotalPayout.ToString() }
                        },
                        null
                    );
                }
            }

			// Stored before the reels stop so DisplaySpinResults knows whether to re-enable the
			// spin button.
			SubView.SpinCompleteHandler.blockingBonusInProgress = SubView.CheckBlockingBonusEvents(spinResult.BonusComponents);

            // Keeps the reels spinning at least one second after SetSpinning recorded the start,
            // even if the server answered sooner.
            while (Time.time - spinStartTime < 1f)
            {
                yield return null;
            }

			yield return StartCoroutine(StopSpin(spinResult.ReelsBySymbolIndex, spinResult));

            SubView.OnSpinComplete();

            if (spinResult.Common.ChallengeCompletedEvent != null)
            {
                if (spinResult.Common.ChallengeCompletedEvent != null)
                {
                    System.Diagnostics.Trace.TraceInformation("Challenge Completed: " + spinResult.Common.ChallengeProgress.ChallengeTitleLocKey + ", Stars Completed: " + spinResult.Common.ChallengeProgress.CompletedStars + " Progress: " + spinResult.Common.ChallengeProgress.CurrentGoals, true);
                }
            }

            // Releases suppressed popups and waits for them to be handled before the win is
            // displayed.
            yield return DrainSuppressionQueue();

			yield return StartCoroutine(DisplaySpinResults(spinResult));
			yield return StartCoroutine(WaitForReelSpinCompletion());
        }

		public override IEnumerator HandleFreeSpinResult(ISpinResult spinResult)
        {
            // Plays out the spin, then refreshes chips and checks for extra spins. Free-spin mode
            // is on here, so BeginFreeSpins only adds extras: with 0 spins left and 3 extra, the
            // count becomes 3 and another request follows.
            yield return StartCoroutine(HandleSpinResult(spinResult));

            EventManager.OnUpdateChipDisplay(true, true);

            FreeSpinResult result = (FreeSpinResult)spinResult;
            int extra = result.CheckExtraFreeSpins();

            if (extra > 0)
            {
                yield return StartCoroutine(BeginFreeSpins(extra));
            }

            if (remainingFreeSpinCount > 0)
            {
                SendFreeSpinRequest();
            }
            else
            {
                StartCoroutine(EndFreeSpins());

                // EndFreeSpins is started without waiting; this waits 4 seconds before running
                // SpinResultHelper.
                yield return new WaitForSeconds(4.0f);

				StartCoroutine(SpinResultHelper(spinResult));
            }
        }

        

		protected override IEnumerator DisplaySpinResults(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.ISpinResult spinResult)
        {
            // During free spins each payout adds to freeSpinWinTotal, which EndFreeSpins shows.
            // The button and popsicle are re-enabled only outside free spins when no blocking
            // bonus is in progress.
            if (IsFreeSpinMode())
            {
                freeSpinWinTotal += spinResult.TotalPayout;
            }

            if (!SubView.SpinCompleteHandler.blockingBonusInProgress && !IsFreeSpinMode())
            {
                spinButton.SetButtonEnabled(true);
                popsicle.Unlock();

                if (spinResult.TotalPayout == 0)
                {
                    SubView.StartCoroutine("LoopIdleMessages");
                }
                else
                {
                    popsicle.SetMessage("Total Win: " + NumberFormatter.FormatNumber(spinResult.TotalPayout, NumberFormatter.FORMATTING.SHORT, 2));
                }
            }

            SetSpinning(false, spinResult);
            if (spinResult.TotalPayout > 0)
            {
                SubView.CalculateOffset();
				yield return StartCoroutine(SubView.ShowAllPaylineWin(spinResult));
            }

			// Bonus events are handled after the payline wins and before the spin-complete event
			// is raised.
			yield return StartCoroutine(SubView.SpinCompleteHandler.HandleBonusEvents(spinResult));

            SlotsEventManager.OnSpinComplete(spinResult);

			yield return StartCoroutine(SpinResultHelper(spinResult));
        }

		private void UpdateReelMode(bool isFreeSpin)
        {
            // Each reel has to be a MirageWildlifeSlotReel; the as-cast gives null for any other
            // reel, and the call then throws.
            foreach (SlotReel reel in slotReels)
            {
                (reel as MirageWildlifeSlotReel).SetFreeSpinMode(isFreeSpin);
            }
        }

        public override void Enter()
        {
            // Only the reel mode changes here; the free-spin strips are assigned in
            // PlayOpeningAnimation.
            UpdateReelMode(true);
        }

        public override void Exit()
        {
            // Undoes PlayOpeningAnimation: idle messages restart, the MPF reel strips are restored
            // and reels leave free-spin mode.
            SubView.StartCoroutine("LoopIdleMessages");
            (SubView as MirageWildlifeSlotsSubView).AssignReelStrips(ReelStripType.MPF_REELS);
            UpdateReelMode(false);
        }
	}
}
