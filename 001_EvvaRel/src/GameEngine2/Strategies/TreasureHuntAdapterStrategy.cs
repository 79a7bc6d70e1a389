/*
 * Connects the treasure hunt controllers to the slot reels. Init fetches the slot treasure hunt
 * controller and, while a hunt is active, prepares it for display. UpdateTreasureHunts picks a
 * random reel and row for the treasure symbol when the common model carries a treasure trigger.
 * HuntTreasure plays the reward at CurrentTreasureSymbol, and Reset then clears the trigger and
 * the position. IsTriggered, Reset and HuntTreasure use the controller without a null check, so
 * they need Init to have run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.Strategies;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class TreasureHuntAdapterStrategy : ATreasureHuntAdapterStrategy
	{
		protected SlotsTreasureHuntController slotsTreasureHuntController;
		protected ReelSetStrategy reelSetStrategy;
		/// <summary>
		/// True selects the short reward effect. MarkAutoSpin or a slam stop sets it, and only
		/// MarkManualSpin clears it.
		/// </summary>
		protected bool playShortRewardEffect;

		public TreasureHuntAdapterStrategy() 
		{
		}

		//--------------
		// Overrides
		//--------------
		public override IEnumerator Init()
		{
			//-------------------------------
			// Sets SlotsTreasureHuntController
			//-------------------------------
			slotsTreasureHuntController = SlotsMetaControllers.GetInstance().SlotsTreasureHuntController;

			// Preparation is awaited only while a hunt is active; the defaults below are set
			// either way.
			if (CurrentTreasureHuntActive() == true)
			{
				yield return slotsTreasureHuntController.PrepareTreasureHuntForView();
			}

			//---------------
			// Default values
			//---------------
			TriggeredReel = -99;
			// -99 marks that no position has been chosen; Reset restores the same values.
			TriggeredYPos = -99;

			yield return null;
		}

		public ReelSetStrategy ReelSetStrategy { 
			get { return reelSetStrategy; } 
			set { reelSetStrategy = value; } 
		}

		public override TreasureHunt CurrentTreasureHunt()
		{
			if (slotsTreasureHuntController != null)
			{
				return slotsTreasureHuntController.treasureHunt;
			}
			return null;
		}

		public override int CurrentMultiplier()
		{
			// Prefers the multiplier from the common model's treasure trigger, falls back to the
			// controller's trigger, and returns -1 when neither exists. The fallback needs the
			// controller that Init sets.
			var commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty);
			if (commonModel.Common != null && commonModel.Common.TreasureTrigger != null)
			{
				return commonModel.Common.TreasureTrigger.Multiplier;
			}
			else if (slotsTreasureHuntController.Trigger != null)
			{
				return slotsTreasureHuntController.Trigger.Multiplier;
			}

			//--------------
			// When No Trigger
			//--------------
			return -1;
		}

		public override bool CurrentTreasureHuntActive()
		{
			return MetaControllers.GetInstance().TreasureHuntController.IsCurrentTreasureHuntActive();
		}

		public override TimeSpan CurrentTreasureHuntTimeLeft()
		{
			return MetaControllers.GetInstance().TreasureHuntController.CurrentTreasureHuntTimeLeft();
		}

		public override bool IsTriggered()
		{
			return (slotsTreasureHuntController.Trigger != null);
		}

		public override TimeSpan TreasureHuntServerTime()
		{
			return TreasureHuntManager.GetInstance().ServerTimeDelta;
		}
		
		public override void ShowInfoDialog()
		{
			MetaControllers.GetInstance().TreasureHuntController.ShowIntroductionDialog(false);
		}

		public override IEnumerator UpdateTreasureHunts()
		{
			var commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty);
			// A location is picked only when the common model has a treasure trigger; otherwise
			// the previous position stays.
			if (commonModel.Common != null && commonModel.Common.TreasureTrigger != null)
			{
				PickTreasureSymbolLocation();
			}

			yield return null;
		}

		protected virtual void PickTreasureSymbolLocation()
		{
			// Retries until it finds a reel the validator accepts, a row on that reel, and a spot
			// where the progressive controller shows no symbol, so at least one such spot must
			// exist. Integer Random.Range excludes its upper bound, so reels come from 0 to Count
			// - 2, the same range IsValidDisplayPosition accepts.
			do
			{
				TriggeredReel = UnityEngine.Random.Range(0, this.ReelSetStrategy.SlotReelStrategies.Count - 1);

				if (ReelLockValidator != null 
					&& ReelLockValidator.Activate(TriggeredReel) == false)
				{
					TriggeredReel = -1;
				}

				if (TriggeredReel >= 0 && TriggeredReel < this.ReelSetStrategy.SlotReelStrategies.Count - 1)
				{
					var symbolCount = this.ReelSetStrategy.SlotReelStrategies[TriggeredReel].OutcomeSymbolsCount;
					// Rows range from 0 to OutcomeSymbolsCount - 1. A rejected reel keeps the
					// previous row, but its negative reel value still forces another pass.
					TriggeredYPos = UnityEngine.Random.Range(0, symbolCount);
				}
			}
			while (TriggeredReel < 0 
				|| TriggeredYPos < 0  
				// If jackpot symbol is on same location as this treasure symbol
				// find a free random location
				|| MetaControllers.GetInstance().ProgressiveController.shouldShowSymbolAtIndex(TriggeredReel, TriggeredYPos) == true);

			// Cleared so HuntTreasure does nothing until a symbol object is assigned for the new
			// position.
			CurrentTreasureSymbol = null;
		}

		/// <summary>
		/// Calculates if the random generated respects [ReelIndex] and [Row] indexes from the [ReelRowController]
		/// </summary>
		/// <returns><c>true</c>, if random generated position its either independent or a slot main reel, <c>false</c> otherwise.</returns>
		/// <param name="reelIndex">Reel index.</param>
		/// <param name="rowIndex">Row index.</param>
		public override bool IsValidDisplayPosition(int reelIndex, int rowIndex)
		{
			// Only the reel is checked; rowIndex has no effect on the result.
			return (reelIndex >= 0 && reelIndex < this.ReelSetStrategy.SlotReelStrategies.Count - 1);
		}

		//----------
		// Coroutine
		//----------
	    public IEnumerator HuntTreasure()
	    {
	        // The reward plays only when the controller is set, a hunt is active, a trigger exists
	        // and a symbol is assigned. Reset runs afterwards in every case.
	        if (slotsTreasureHuntController != null 
				&& slotsTreasureHuntController.IsCurrentTreasureHuntActive()
				&& IsTriggered() 
				&& CurrentTreasureSymbol != null)
	        {
				if (playShortRewardEffect == false)
				{
					// A slam stop during a manual spin switches to the short effect. Once true,
					// the flag stays true until MarkManualSpin.
					playShortRewardEffect = this.ReelSetStrategy.SlamStopped;
				}

				// The reward passed is wager times multiplier, for example 200 × 3 = 600.
				yield return StartCoroutine(slotsTreasureHuntController.SymbolController.ShowRewardingTreasure(
					CurrentTreasureSymbol, playShortRewardEffect, 
					slotsTreasureHuntController.Trigger.Wager * slotsTreasureHuntController.Trigger.Multiplier));
			}

			//-----------------
			// End of treasures
			//-----------------
			Reset();

			yield return null;
		}

		public void MarkManualSpin()
		{
			playShortRewardEffect = false;
		}

		public void MarkAutoSpin()
		{
			playShortRewardEffect = true;
		}

		//----------
		// OneClick
		//----------
		public void SetSpinStarted()
		{
			// Effects are cancelled only when a hunt is active and the symbol controller exists.
			if (slotsTreasureHuntController != null 
				&& slotsTreasureHuntController.IsCurrentTreasureHuntActive()
				&& slotsTreasureHuntController.SymbolController != null)
			{
				slotsTreasureHuntController.SymbolController.CancelEffects();
			}
		}

		//------
		// Utils
		//------
		public void Reset()
		{
			// Needs the controller from Init. It clears the controller's trigger, then restores
			// the -99 position defaults and drops the symbol.
			slotsTreasureHuntController.ResetTrigger();

			CurrentTreasureSymbol = null;
			TriggeredReel = -99;
			TriggeredYPos = -99;
		}

		//------
		// Clean
		//------
		private void OnDestroy()
		{
			// Unity calls this when the object is destroyed; assets are released only if Init set
			// the controller.
			if (slotsTreasureHuntController != null)
			{
				slotsTreasureHuntController.CleanUpAssets();
			}
		}
	}
}
