/*
 * Pans sound left to right across the reels as each reel stops, and recenters the pan after the
 * final reel. Init subscribes to REEL_STOPPING and OnDestroy unsubscribes. Panning stays off until
 * TurnPanningOn is called, and ReelSetStrategy must be set before any pan is sent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using static GameEngine2.GameEvents;


namespace GameEngine2.Strategies
{

	public class ReelIndexSoundPanStrategy : AReelIndexSoundPanStrategy
	{
        /// <summary>
        /// Defaults to false, so stopping reels are ignored until TurnPanningOn.
        /// </summary>
        private bool panningEnabled;
		protected AReelSetStrategy reelSetStrategy;
		protected int finalReelIndex = 4;
		protected float delayAfterFinalReelStop = .5f;

		public ReelIndexSoundPanStrategy()
		{
		}

		
		public override void Init()
		{
			GameEngine2.GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.REEL_STOPPING, Handle_REEL_STOPPING);
		}
		

		public void OnDestroy () 
		{
			// While the application is quitting, the manager instance is not used to unregister.
			if(!GameEngine2.GE2GameManager.isApplicationQuitting)
			{
				GameEngine2.GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}
        }


		/// <summary>
		/// Waits DelayAfterFinalReelStop seconds, 0.5 by default, then sends a pan of 0.
		/// </summary>
		protected IEnumerator ResetPanAfterDelay()
		{
			// Wait for final sound to stop playing
			yield return new WaitForSeconds(DelayAfterFinalReelStop);
			
			// Reset stereo pan to center
			SoundEventData soundEventData = new SoundEventData();
			soundEventData.Handler = SoundEventData.SoundEventHandler.PanStereo;
			soundEventData.PanValue = 0;
			GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, soundEventData);

		}
		
		
		protected void Handle_REEL_STOPPING(object eventData)
		{
			if(!panningEnabled)
			{
				return;
			}
			
			ASlotReelStrategy slotReel = eventData as ASlotReelStrategy;
			
			// Check for null
			if(slotReel != null && ReelSetStrategy != null)
			{
				int reelIndex = slotReel.ReelIndex;
				
				// Calculate left to right stereo pan based on reel index
				float panValue = ((-.5f + reelIndex / (float)(ReelSetStrategy.SlotReelStrategies.Count - 1)) * 2);
				
				// Calculate left to right stereo pan
				SoundEventData soundEventData = new SoundEventData();
				soundEventData.Handler = SoundEventData.SoundEventHandler.PanStereo;
				soundEventData.PanValue = panValue;
				GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, soundEventData);
				
				// Only the reel whose index equals FinalReelIndex, 4 by default, schedules the
				// recentering.
				if(reelIndex == FinalReelIndex)
				{
					// Set panning back to default after delay
					StartCoroutine(ResetPanAfterDelay());
				}
			}
		}
		


		public override AReelSetStrategy ReelSetStrategy
		{
			get
			{
				return reelSetStrategy;
			}
			set
			{
				reelSetStrategy = value;
			}
		}
		

		public override int FinalReelIndex
		{
			get
			{
				return finalReelIndex;
			}
			set
			{
				finalReelIndex = value;
			}
		}
		

		public override float DelayAfterFinalReelStop
		{
			get
			{
				return delayAfterFinalReelStop;
			}
			set
			{
				delayAfterFinalReelStop = value;
			}
		}


        public override void TurnPanningOn()
        {
            panningEnabled = true;
        }


        public override void TurnPanningOff()
        {
            panningEnabled = false;
        }       
	}
}
