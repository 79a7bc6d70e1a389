/*
 * Base for a slot game screen: each concrete game supplies the reel count, its name, the spin and
 * the celebration, while this shared code hooks the view into global events and runs the entry
 * sequence. OnViewWillAppear subscribes the loyalty and popsicle handlers, locks the popsicle,
 * points the back button at the Games menu and mounts any progressive container. OnViewDidAppear
 * then locks the view. PlayOpeningAnimation animates the reels in and replays the player's last
 * saved spin if the stored state has one. It then reveals the HUD and betlines, releases
 * suppressed popups and waits for them to drain before handing off to the base opening animation.
 */
using System.Collections;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Slots.Meta.Progressive;
using UnityEngine;
using UnityEngine.UI;
using LoyaltyAccumulator = DorveRo.Network.Models.LoyaltyAccumulator;
using SlotsState = DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.State;
using DorveRo.MyVegas.Mobile.Network.Models;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Audio;

namespace EvvaRel.Framework
{
	public abstract class SlotsSubView2 : SubViewController
	{
		/// <summary>
		/// OnPopsicleOpened only ever shows entry 0, so this list must hold at least one message.
		/// </summary>
		public List<string> LoopingPopsicleMessages = new List<string>() { "Press Spin to Play!", "Bet MAX to Win More!" };

		public SpinButton spinButton;

		protected Popsicle popsicle;

		protected GameSidebarController sidebarController;

		protected MetaSidebarController metaSideBarController;

		protected LoyaltyBarAccumulator loyaltyAccumulator;

		protected ScalingButton stripButton;

		protected GameObject helpButton;

		protected SlotReel[] slotReels;

		public bool StripButtonActive
		{
			get;
			private set;
		}

		public ISpinController CurrentSpinController;

		public List<ISpinController> SpinControllers;

		public SpinCompleteHandler SpinCompleteHandler;

		public SlotReel[] SlotReels
		{
			get
			{
				return this.slotReels;
			}
		}

		public IGameModelsMetaData metaData;

		/// <summary>
		/// Public wrapper so outside code can read the reel count that each subclass supplies
		/// through NumReels.
		/// </summary>
		public int GetNumberReels() { return this.NumReels(); }

		protected abstract int NumReels();

	    public void OnPopsicleOpened()
	    {
			this.popsicle.SetMessage(this.LoopingPopsicleMessages[0]);
	    }
		private void OnLoyaltyAccumulator(LoyaltyAccumulator accumulator, bool isLoyaltyAvailable)
		{
			// Unity's object truth test skips the coroutine when no loyalty bar is assigned or the
			// bar has been destroyed.
			if (this.loyaltyAccumulator)
			{
				base.StartCoroutine(this.loyaltyAccumulator.HandleLoyaltyAccumulation(accumulator, isLoyaltyAvailable));
			}
		}
		
		public abstract string GameName();

		public override void OnViewWillAppear()
		{

			EventManager.LoyaltyAccumulator += new EventManager.LoyaltyAccumulatorHandler(this.OnLoyaltyAccumulator);
			EventManager.PopsicleOpened += new EventManager.PopsicleOpenedHandler(this.OnPopsicleOpened);


			this.popsicle.Lock();
			ViewManager.GetInstance().GetMainView().SetBackButtonOverride(delegate(object obj)
			{
				EventManager.OnTransitionToMenu("Games", true);
			}, null, Language.Get("MAIN_VIEW_BACK_BUTTON_BACK_LABEL"));
			this.AddProgressiveContainerToView();

		}

		public override void OnViewDidAppear()
		{
			EventManager.OnLockView(true);
		}

		protected void AddProgressiveContainerToView()
		{
			GameObject progressiveContainer = SlotsMetaControllers.GetInstance().SlotsProgressiveController.getProgressiveContainerGameObject();

			// Games without a progressive container leave the sidebar untouched.
			if (progressiveContainer == null)
				return;


			this.metaSideBarController.AddTopItem(progressiveContainer, "progressiveContainer", null, false, default(Vector3));


			if (progressiveContainer.GetComponent<SlotsProgressiveContainerController>() != null)
			{
				base.StartCoroutine(progressiveContainer.GetComponent<SlotsProgressiveContainerController>().setGameAssets(this.popsicle, this.spinButton, this.popsicle.plusBetButton.gameObject));
			}
		}


		public override IEnumerator PlayOpeningAnimation()
		{
			// Defers the sequence by one frame before sounds are preloaded and the reels move.
			yield return null;

			preloadSoundFiles();

			// SPIN THE REELS ON THE WAY IN
			// move each reel into place
			yield return coAnimateReelsIntoPlace();

			// APPLY RESULTS FROM PLAYER'S LAST SESSION (if any)
			SlotsState slotsState = (SlotsState)this.metaData.GetState("SlotsState");
			// Replays the last spin only when saved state exists. A stored state that is not a
			// SlotsState makes the explicit cast above throw.
			if (slotsState != null && slotsState.LastSpinResult != null)
			{
				yield return StartCoroutine(CurrentSpinController.SpinResultHelper(slotsState.LastSpinResult));
			}

			yield return new WaitForSeconds(0.6f); // dramatic pause

			// Same check as above, so the transition sound plays only after a replayed result.
			if (slotsState != null && slotsState.LastSpinResult != null)
			{
			SoundManager.GetInstance().PlaySoundEffect("main", SoundList.SFX_reels_down_transition, 0.9f, 0f, false, true, null, null);
			}

			yield return new WaitForSeconds(0.4f); // dramatic pause

			// The HUD items and the spin controller's text animation run alongside the remaining
			// steps rather than being awaited.
			StartCoroutine(ShowSubViewHUDItems());

			// type animate in all the text lines
			StartCoroutine(CurrentSpinController.PlayOpeningAnimation());
			
			// pop up all the main betline numbers
			this.popsicle.RestoreBetline();
			
			yield return new WaitForSeconds(0.5f);

			EventManager.OnSuppressPopup(false);

			// Holds the hand-off until every popup released above has been processed.
			while (GlobalEventManager.GetInstance().SupressedEventsPending())
				yield return null;

			yield return StartCoroutine(Base_SubViewController_PlayOpeningAnimation());
		}

		protected virtual IEnumerator coAnimateReelsIntoPlace()
		{
            // Each intro starts without being awaited, 0.1 s apart. With five reels, the last
            // intro starts 0.4 s after the first, and this method returns after 0.5 s, possibly
            // before the intros have finished.
            foreach (SlotReel sr in this.slotReels)
            {
                StartCoroutine(sr.IntroAnimation());
                yield return new WaitForSeconds(0.1f);
            }
        }

		protected virtual void preloadSoundFiles(){
        }
		
		public abstract void	Spin();

		public abstract void	DoCelebration();

	}

}
