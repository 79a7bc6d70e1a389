/*
 * Adapts the main slots view to game states through coroutines. Init hands the default HUD item
 * list to the main controller's GenericView, caches the line-bet unlocks and subscribes to the
 * suppression-queue drained event; SpendCredits relies on that cache, so Init must run first. Most
 * trigger methods fetch the CommonModelStrategy and forward its Common data to
 * TriggerCommonDtoEvents, doing nothing when the model or its data is absent. SpendCredits moves
 * the game on by dispatching transition commands, and DrainSuppressionQueue waits on the shared
 * suppressionQueueDrained flag that the event handler sets.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using GameEngine2.ModelStrategies;
using static GameEngine2.GameEvents;
using UnityEngine;

using DorveRo.Network.Models;

namespace GameEngine2.Strategies
{
    public class MainViewAdapterStrategy : AMainViewAdapterStrategy
    {
		/// <summary>
		/// Passed by reference into PlayerProgressManager.SpendCredits.
		/// </summary>
		public Action<bool> OnCloseCallback;

		/// <summary>
		/// HUD items shown by default; VisibleHUDItems reads and writes this list as a
		/// comma-separated string.
		/// </summary>
		protected List<string>							visibleHUDItems					= new List<string>(new string[] {"HEADERBAR", "BACKBUTTON", "MAINMENU", "CHIPS", "LOYALTY", "LEVEL", "ACCUMULATOR", "STRIPBUTTON", "GENERIC", "QUESTS", "ADVENTURES"});
		protected List<MetaInfoUnlock>					lineBets						= null;
		/// <summary>
		/// Set by the drained event and seeded by DrainSuppressionQueue, which loops until it is
		/// true.
		/// </summary>
		protected bool 									suppressionQueueDrained			= false;

        #region IGE2ActionStrategy implementation

		public override IEnumerator Init()
		{
			GenericView view = (ViewManager.GetInstance().GetMainController().GetSubview() as GenericView);
			// Hands over the list held at this moment; setting VisibleHUDItems later replaces the
			// field with a new list.
			view.visibleHUDItems = visibleHUDItems;

			lineBets = GE2GameManager.GetInstance().GetLineBetUnlocks();
			// Paired with the unsubscribe in OnDestroy; running Init twice would subscribe the
			// handler twice.
			EventManager.SuppressionQueueDrained	+= OnSuppressionQueueDrained;
			yield return null;
		}

		#endregion

		protected void OnSuppressionQueueDrained()
		{
			suppressionQueueDrained = true;
		}

		public override string VisibleHUDItems 
		{ 
			get 
			{
				return string.Join(",", visibleHUDItems.ToArray());
			}
			set
			{
				// No trimming is done: "CHIPS,LEVEL" becomes CHIPS and LEVEL, but "CHIPS, LEVEL"
				// keeps a leading space on the second item. A null value throws.
				visibleHUDItems = value.Split(new char[]{ ',' } ).ToList<string>();
			}
		}
		
        public void OnDestroy()
        {
			EventManager.SuppressionQueueDrained	-= OnSuppressionQueueDrained;
        }

		/// <summary>
		/// stringParams[0] names the state to move to when the spend succeeds, and stringParams[1]
		/// names the state on failure; a missing entry is reported and left empty, which skips that
		/// transition.
		/// </summary>
		public override IEnumerator SpendCredits(string[] stringParams)
		{
			string ValidState = string.Empty;
			string InValidState = string.Empty;
			
			if(stringParams.Length > 0)
			{
				ValidState = stringParams[0];
			}
			else
			{
				System.Diagnostics.Trace.TraceError("You have not supplied a state for MainViewAdapterStrategy:SpendCredits to Move to on success");
			}
			
			if(stringParams.Length > 1)
			{
				InValidState = stringParams[1];	
			}
			else
			{
				System.Diagnostics.Trace.TraceError("You have not supplied a state for MainViewAdapterStrategy:SpendCredits to Move to on failure");
			}
			
			int lastBetIndex    = PlayerPrefs.GetInt("LastBet", 0);
			// lineBets comes from Init, and the stored LastBet value must be a valid index into
			// it.
			long lastLineBet    = lineBets[lastBetIndex].value;
			int baseBet         = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.BaseBet;
			long bet            = (lastLineBet * baseBet);
            // The lowest affordable index itself is multiplied by BaseBet. For example, index 3
            // with BaseBet 25 gives 75; with a balance of 100 and a current bet of 250,
            // canReduceBet is true, while a balance of 50, or a current bet of 75, makes it false.
            int minumumCost     = WagerController.GetLowestAffordableIndex() * baseBet;
            bool canReduceBet   = (PlayerProgressManager.GetInstance().creditsBalance >= minumumCost && minumumCost != bet);
			
			// The callback, run when the player chooses to reduce the bet, lowers the wager.
			if(PlayerProgressManager.GetInstance().SpendCredits(ref OnCloseCallback, (decimal)bet, canReduceBet, () => 
			                                                    {
				// Lower the bet to the highest one the balance covers.
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SET_WAGER_CHANGED, (object)WagerController.eWagerType.eBetCurrentMax);
			}
			) )
			{
				// A true result from SpendCredits leads to the success state and a false one to
				// the failure state, each only when that state was named.
				if(ValidState != string.Empty)
				{				
					GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.TRANSITION_COMMAND, ValidState);
				}
			}
			else if(InValidState != string.Empty)
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.TRANSITION_COMMAND, InValidState);
			}
			
			yield return null;
		}

		/// <summary>
		/// Like the other trigger coroutines, this finishes in one frame and does nothing when the
		/// common model or its Common data is missing.
		/// </summary>
		public override IEnumerator TriggerInformOfBalancesEvent()
		{
			CommonModelStrategy commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true) as CommonModelStrategy;
			if(commonModel != null && 
			   commonModel.Common != null)
			{
				TriggerCommonDtoEvents.TriggerInformOfBalancesEvent(commonModel.Common);
			}
			
			yield return null;
		}

        public override IEnumerator UpdateMainViewHUDItems()
        {
            CommonModelStrategy commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true) as CommonModelStrategy;
            if(commonModel != null && 
               commonModel.Common != null)
            {
                TriggerCommonDtoEvents.TriggerInformOfBalancesEvent(commonModel.Common);
                // The HUD refresh runs only when balances were forwarded, and it covers every HUD
                // item type.
                ViewManager.GetInstance().GetMainView().UpdateMainViewHUDItems(MainViewBase.eHudItemType.eAll);
            }
            
            yield return null;
        }

		public override IEnumerator TriggerLevelUpEvent()
        {
			CommonModelStrategy commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true) as CommonModelStrategy;
			// Also requires a level-up event in the Common data.
			if(commonModel != null && 
			   commonModel.Common != null && commonModel.Common.LevelUpEvent != null)
			{
				TriggerCommonDtoEvents.TriggerLevelUpEvent(commonModel.Common);
			}

			yield return null;
		}


        /// <summary>
        /// Starts the new bet-line flow only when the level in the level-up event unlocks a line
        /// bet.
        /// </summary>
        public IEnumerator TriggerNewBetlineFlow()
        {
            CommonModelStrategy commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true) as CommonModelStrategy;
            if(commonModel != null && 
               commonModel.Common != null && commonModel.Common.LevelUpEvent != null && GE2GameManager.GetInstance().IsLineBetUnlockedAtLevel(commonModel.Common.LevelUpEvent.Level))
            {
                FreeSpinStateModelStrategy FreeSpinModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStateModelStrategy>(string.Empty, string.Empty, true) as FreeSpinStateModelStrategy;
                if(FreeSpinModel != null)
                {
                    // A non-null returnedFreeSpins value ends the coroutine without starting the
                    // flow.
                    if (FreeSpinModel.returnedFreeSpins != null)
                        yield break;
                }
                    

                // WAIT FOR THE LEVELUP VIEW TO FINISH ITS ANIMATION
                
                yield return new WaitForSeconds(0.15f);
                // After the 0.15 second wait, buttons are refreshed and auto spin is stopped, both
                // by event and by zeroing AutoSpinsRemaining; after another 0.25 seconds, 0.4 in
                // all, the flow starts.
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.UPDATE_BUTTONS, null);
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.AUTO_SPIN_CANCELED, null);
                GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("AutoSpinsRemaining", 0);
                
                yield return new WaitForSeconds(0.25f);
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.START_NEW_BETLINE_FLOW, null);
			}
		}

		public override IEnumerator TriggerChallengeEvents()
		{
			CommonModelStrategy commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true) as CommonModelStrategy;
			if(commonModel != null && 
			   commonModel.Common != null)
			{
				TriggerCommonDtoEvents.TriggerChallengeEvents(commonModel.Common);
			}
			
			yield return null;
		}

		public override IEnumerator TriggerMetaEvents()
		{
			CommonModelStrategy commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true) as CommonModelStrategy;
			if(commonModel != null && 
			   commonModel.Common != null)
			{
				TriggerCommonDtoEvents.TriggerMetaEvents(commonModel.Common);
			}
			
			yield return null;
		}

		/// <summary>
		/// LockHud and UnlockHud wrap the view lock and unlock as one-frame coroutines.
		/// </summary>
		public override IEnumerator LockHud()
		{
			EventManager.OnLockView(true);
			yield return null;
		}
		
		public override IEnumerator UnlockHud()
		{
			EventManager.OnUnlockView();
			yield return null;
		}

        public override IEnumerator DrainSuppressionQueue()
        {
            CommonModelStrategy commonModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>(string.Empty, string.Empty, true) as CommonModelStrategy;
            if(commonModel != null && commonModel.Common != null && commonModel.Common.ChallengeCompletedEvent != null)
            {
                // Any non-zero AutoSpinsRemaining counts as auto spin being active, in which case
                // the completed-challenge dialog is dismissed automatically.
                bool autoSpinActive = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AutoSpinsRemaining", 0) == 0 ? false : true;
                if(autoSpinActive)
                {
                    StripEventHandler.GetInstance().AutoDismissCompleteDialog();
                }
            }

            // The flag is seeded before popups are released, so that when nothing is pending the
            // loop below ends at once instead of waiting for OnSuppressionQueueDrained.
            suppressionQueueDrained = !GlobalEventManager.GetInstance().SupressedEventsPending();
            EventManager.OnSuppressPopup(false);

            // Polls once per frame until OnSuppressionQueueDrained sets the flag.
            while(!suppressionQueueDrained)
            {
                yield return null;
            }

            yield return null;
        }
	}
}
