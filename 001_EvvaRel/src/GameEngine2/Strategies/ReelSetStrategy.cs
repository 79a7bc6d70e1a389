using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Collections;
using UnityEngine;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using Object = UnityEngine.Object;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// Runs the reels of one reel set: intro, staggered start, timed stop with slam stop, stop
	/// sounds, highlights and anticipation. Reel indices in the order lists index
	/// SlotReelStrategies.
	/// </summary>
	public class ReelSetStrategy : AReelSetStrategy
	{
		protected float startSpinTime;
		protected bool slamStop = false;
		protected int numReelsStopped;
		
		protected List<ASlotReelStrategy> slotReelStrategies;
		protected List<AReelStopSoundStrategy> reelStopSoundStrategies = new List<AReelStopSoundStrategy>();
		protected List<AReelSetAnticipationStrategy> reelSetAnticipationStrategies = new List<AReelSetAnticipationStrategy>();
		protected List<ASlotReelHighlightStrategy> slotReelHighlightStrategies = new List<ASlotReelHighlightStrategy>();

		protected float introStartDelay = 0.25f;
		protected List<float> introStartReelsDelays = new List<float>() {0.1f};
		protected List<int> introStartReelOrder = new List<int>() {0, 1, 2, 3, 4};
		protected List<float> startSpinDelays = new List<float>() {0f};
		protected float minimumStopSpinDelay = 0;
		protected List<int> startSpinReelOrder = new List<int>() {0, 1, 2, 3, 4};
		protected List<float> stopSpinDelays = new List<float>() {0.25f};
		protected List<int> stopSpinReelOrder = new List<int>() {0, 1, 2, 3, 4};
		protected List<string> reelStopSoundNames = new List<string>();
		protected float reelIndexVolume = 0.5f;
		protected float playReelStopSoundDelay;
		
		protected string activeReelStrip = "Reels";
		private string spinModelStrategyName = "SpinModelStrategy";

		public ReelSetStrategy() : base()
		{
		}

		public override IEnumerator Init()
		{
			GameModel gameModel = GE2GameManager.GetInstance().GameModel;
			SpinMetaDataModelStrategy spinMetaDataModel = gameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>();
			SpinModelStrategy spinModel = gameModel.ComponentModel.getModel<SpinModelStrategy>(this.spinModelStrategyName);

			// Check for any transform symbol names that haven't been declared (e.g. Sugarpop)	
			// Expectation is all transform symbols will be at the end of symbol list
			string[] transformSymbolNames = GE2GameManager.GetInstance().getCurrentStage().MetaData.TransformSymbolName;
			if (transformSymbolNames != null)
			{
				foreach (string transformSymbolName in transformSymbolNames)
				{
					if (transformSymbolName != null && transformSymbolName != string.Empty) // Has a default transformation symbol name
					{
						// Transform symbols are appended, so their indices follow the declared
						// symbols. Reel strip lookups below depend on this order.
						if (spinMetaDataModel.SymbolsAtIndexPosition.Contains(transformSymbolName) == false)
						{
							// Add to the list
							spinMetaDataModel.SymbolsAtIndexPosition.Add(transformSymbolName);
						}
					}
				}
			}

			// Assumption is that symbol index for ReelsBySymbolIndex is order of PosProcessingSpinData.SymbolNames enum
			IList<string> symbolNames = spinMetaDataModel.SymbolsAtIndexPosition;

			// Might be null until LoadStateModel has processed
			int[][] reelsBySymbolIndex = null;

			if (spinModel != null && spinModel.ReelsBySymbolIndex != null)
			{
				reelsBySymbolIndex = spinModel.ReelsBySymbolIndex;
			}

			// Determine reel strip as symbol indices to allow smooth switch over between regular reel strips and feature reel strips
			List<List<string>> reelStrips = GE2GameManager.GetInstance().getCurrentStage().MetaData.ReelStrips.GetStrip(activeReelStrip);

			if (reelsBySymbolIndex != null)
			{
				// These read the spin model directly, so they are only read once reel data is present.
				int[][] spinResultPaddingBefore = GetSpinResultPaddingBefore(activeReelStrip);
				int[][] spinResultPaddingAfter = GetSpinResultPaddingAfter(activeReelStrip);

				for (int i = 0; i < reelsBySymbolIndex.Length; ++i)
				{
					int[] reelBySymbolIndex = reelsBySymbolIndex[i];
					int[] reelPaddingBefore = spinResultPaddingBefore[i];
					int[] reelPaddingAfter = spinResultPaddingAfter[i];
					// Assumes the padding arrays are at least as long as reelsBySymbolIndex.
					if (i >= reelStrips.Count)
					{
						Trace.TraceError("Incorrect index for Reels");
						break;
					}

					List<string> reelStripSymbolNames = reelStrips[i];
					// Unknown symbol names map to -1 through IndexOf.
					List<int> reelStrip = reelStripSymbolNames.Select(symbolName => symbolNames.IndexOf(symbolName)).ToList();

					ASlotReelStrategy slotReel = this.SlotReelStrategies[i];
					slotReel.Init(i, reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter, reelStrip);
				}
			}

			yield return null;
		}

		public bool SlamStopped
		{
			get { return this.slamStop; }
		}

		public string ActiveReel
		{
			get { return this.activeReelStrip;}
			set { this.activeReelStrip = value;}
		}

		public string SpinModelStrategyName
		{
			get { return this.spinModelStrategyName; }
			set { this.spinModelStrategyName = value; }
		}

		public override List<ASlotReelStrategy> SlotReelStrategies 
		{
			get { return this.slotReelStrategies; } 
			set { this.slotReelStrategies = value; }
		}

		public override List<AReelStopSoundStrategy> ReelStopSoundStrategies
		{
			get { return this.reelStopSoundStrategies; }
			set { this.reelStopSoundStrategies = value; }
		}

		public override List<AReelSetAnticipationStrategy> ReelSetAnticipationStrategies
		{
			get { return this.reelSetAnticipationStrategies; }
			set { this.reelSetAnticipationStrategies = value; }
		}
		
		public override List<ASlotReelHighlightStrategy> SlotReelHighlightStrategies
		{
			get { return this.slotReelHighlightStrategies; }
			set { this.slotReelHighlightStrategies = value; }
		}

		public override float IntroStartDelay 
		{
			get { return this.introStartDelay; }
			set { this.introStartDelay = value; }
		}

		public override List<float> IntroStartReelsDelays 
		{
			get { return this.introStartReelsDelays; }
			set { this.introStartReelsDelays = value; }
		}

		public override List<int> IntroStartReelOrder
		{
			get { return this.introStartReelOrder; }
			set { this.introStartReelOrder = value; }
		}

		public override List<float> StartSpinDelays
		{
			get { return this.startSpinDelays; }
			set { this.startSpinDelays = value; }
		}

		public override float MinimumStopSpinDelay
		{
			get { return this.minimumStopSpinDelay; }
			set { this.minimumStopSpinDelay = value; }
		}

		public override List<int> StartSpinReelOrder
		{
			get { return this.startSpinReelOrder; }
			set { this.startSpinReelOrder = value; }
		}

		public override List<float> StopSpinDelays
		{
			get { return this.stopSpinDelays; }
			set { this.stopSpinDelays = value; }
		}

		public override List<int> StopSpinReelOrder
		{
			get { return this.stopSpinReelOrder; }
			set { this.stopSpinReelOrder = value; }
		}

		public override List<string> ReelStopSoundNames
		{
			get { return this.reelStopSoundNames; }
			set { this.reelStopSoundNames = value; }
		}

		public override float ReelIndexVolume
		{
			get { return this.reelIndexVolume; }
			set { this.reelIndexVolume = value; }
		}

		public override float PlayReelStopSoundDelay
		{
			get { return this.playReelStopSoundDelay; }
			set { this.playReelStopSoundDelay = value; }
		}
		
		public override IEnumerator DisplayOutcome()
		{
			GameModel model = GE2GameManager.GetInstance().GameModel;
			SpinModelStrategy spinModel = model.ComponentModel.getModel<SpinModelStrategy>(this.spinModelStrategyName);

			if (spinModel != null && spinModel.ReelsBySymbolIndex != null)
			{
				var reelsBySymbolIndex = spinModel.ReelsBySymbolIndex;
				var spinResultPaddingBefore = GetSpinResultPaddingBefore(activeReelStrip);
				var spinResultPaddingAfter = GetSpinResultPaddingAfter(activeReelStrip);

				for (int i = 0; i < reelsBySymbolIndex.Length; ++i)
				{
					int[] reelBySymbolIndex = reelsBySymbolIndex[i];
					int[] reelPaddingBefore = spinResultPaddingBefore[i];
					int[] reelPaddingAfter = spinResultPaddingAfter[i];
					ASlotReelStrategy slotReel = this.SlotReelStrategies[i];

					slotReel.DisplayOutcome(reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter);
				}
			}
			
			yield return null;
		}

		public override void Reset()
		{
			foreach (ASlotReelStrategy slotReel in this.SlotReelStrategies)
			{
				slotReel.Reset();
			}

			// Set the symbols on the reels based on spin outcome
			this.StartCoroutine(this.DisplayOutcome());
		}

		public override IEnumerator StartSpin()
		{
			this.slamStop = false;

			// Capture the start time of the spin in case force slam stop is used
			this.startSpinTime = Time.time;
			
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.BEGIN_SPIN, null);

			for (int i = 0; i < this.StartSpinReelOrder.Count; ++i)
			{
				int slotReelIndex = this.StartSpinReelOrder[i];

				GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.REEL_STARTED, slotReelIndex);
				
				ASlotReelStrategy slotReel = this.SlotReelStrategies[slotReelIndex];
				this.StartCoroutine(slotReel.StartSpin());

				// Wait the specified delay
				if (i < (this.StartSpinReelOrder.Count - 1))
				{
					int nextReelIndex = this.StartSpinReelOrder[i + 1];
					// Reads entry 0 before the count check, so StartSpinDelays must never be
					// empty. When a step has no entry of its own, it reuses the first delay.
					float baseDelayTime = this.StartSpinDelays[0];

					if (this.StartSpinDelays.Count > i)
					{
						baseDelayTime = this.StartSpinDelays[i];
					}

					float delayTime = this.GetNextStartDelayTime(baseDelayTime, nextReelIndex);

					if (delayTime > 0)
					{
						yield return new WaitForSeconds(delayTime);
					}
				}
			}

			// Once all reels are moving reset the stop sound strategies in case previous stop sound was stuck at 1
			foreach (AReelStopSoundStrategy stopSoundStrategy in this.ReelStopSoundStrategies)
			{
				stopSoundStrategy.Reset();
			}

			yield return null;
		}
		
		public override float GetNextStartDelayTime(float baseDelay, int nextReelIndex)
		{
			return baseDelay;
		}

		public override IEnumerator StopSpin()
		{
			// StopSpin must reset this before any reel stops, because the final wait compares it
			// with the reel count.
			this.numReelsStopped = 0;

			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.MID_SPIN, null);
			
			GameModel model = GE2GameManager.GetInstance().GameModel;
			SpinModelStrategy spinModel = model.ComponentModel.getModel<SpinModelStrategy>(this.spinModelStrategyName);

			if (spinModel != null && spinModel.ReelsBySymbolIndex != null)
			{
				var reelsBySymbolIndex = spinModel.ReelsBySymbolIndex;
				var spinResultPaddingBefore = GetSpinResultPaddingBefore(activeReelStrip);
				var spinResultPaddingAfter = GetSpinResultPaddingAfter(activeReelStrip);

				// Wait the minimum time before allowing the slam stop
				float currentTime = Time.time;
				// Subtracts the time already spun. Example: a minimum of 2 s after 1.5 s of
				// spinning waits 0.5 s, and a negative value skips the wait.
				float initialStopDelayTime = this.slamStop == true ? 0 : this.MinimumStopSpinDelay - (currentTime - this.startSpinTime);
				float targetTime = currentTime + initialStopDelayTime;
				while (currentTime < targetTime)
				{
					yield return null;

					// Check for force slam stop
					if (this.slamStop == true)
					{
						targetTime = currentTime;
					}

					currentTime = Time.time;
				}

				// Stop the reels and display the outcome
				for (int i = 0; i < this.StopSpinReelOrder.Count; ++i)
				{
					int slotReelIndex = this.StopSpinReelOrder[i];
					int[] reelBySymbolIndex = reelsBySymbolIndex[slotReelIndex];
					int[] reelPaddingBefore = spinResultPaddingBefore[slotReelIndex];
					int[] reelPaddingAfter = spinResultPaddingAfter[slotReelIndex];
					ASlotReelStrategy slotReel = this.SlotReelStrategies[slotReelIndex];

					// Specify the reel stop order for the anticipation strategies
					slotReel.StopSpinReelOrderIndex = i;

					this.StartCoroutine(slotReel.StopSpin(reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter, this.ReelStoppedCompleteCallback));

					this.StartCoroutine(this.PlayReelStopSound(slotReel));
					
					// Dispatch the start event of the reel stopping
					GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.REEL_STOPPING, slotReel);
					GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.REEL_STOPPING, slotReel);

					// Wait the specified delay
					if (i < (this.StopSpinReelOrder.Count - 1))
					{
						float baseDelayTime = this.StopSpinDelays[0];
						if (this.StopSpinDelays.Count > i)
						{
							baseDelayTime = this.StopSpinDelays[i];
						}

						// Uses the stop position i, not a reel index, which matches ValidIndices
						// in the anticipation strategies.
						float delayTime = this.slamStop == true ? 0 : this.GetNextStopDelayTime(baseDelayTime, i);
						currentTime = Time.time;
						targetTime = currentTime + delayTime;
						while (currentTime < targetTime)
						{
							yield return null;

							// Check for force slam stop
							if (this.slamStop == true)
							{
								targetTime = currentTime;
								// Remove any possible anticipation effects
								StopAnticipationEffect();
							}

							currentTime = Time.time;
						}
					}
				}

				// Wait for all reels to finish stopping
				while (this.numReelsStopped < this.SlotReelStrategies.Count)
				{
					yield return null;
				}

				// Dispatch the end event to the stop spin
				GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.END_SPIN, null);

				yield return null;
			}
		}
		
		public override void ReelStoppedCompleteCallback(ASlotReelStrategy slotReel)
		{
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.REEL_STOPPED, slotReel);
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.REEL_STOPPED, slotReel);
			
			this.ShowReelHighlight(slotReel);
			
			this.ShowAnticipationEffect(slotReel.StopSpinReelOrderIndex);
			
			++this.numReelsStopped;
		}

		public IEnumerator PlayReelStopSound(ASlotReelStrategy slotReel)
		{
			// delay
			yield return new WaitForSeconds(PlayReelStopSoundDelay);

			string soundName = string.Empty;
			
			SoundEventData eventData = new SoundEventData();
			
			foreach (AReelStopSoundStrategy reelStopSoundStrategy in this.ReelStopSoundStrategies)
			{
				soundName = reelStopSoundStrategy.FindReelStopSoundName(slotReel);
				// Only the last strategy's result decides whether the fallback below plays. One
				// shared event object is reused for each dispatch.
				if (soundName != string.Empty)
				{
					eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
					eventData.SoundName = soundName;
					eventData.Volume = ReelIndexVolume;
					eventData.Replace = false;
					GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
				}
			}

			// Play a sound based on the reel index (regardless of whether there is a sound assigned based on the reel strip index)
			if (this.ReelStopSoundNames.Count > 0 && soundName == string.Empty)
			{
				// The int overload of Random.Range excludes the upper bound, so the index is
				// always valid.
				int randomIndex = UnityEngine.Random.Range(0, this.ReelStopSoundNames.Count());

				eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
				eventData.SoundName = this.ReelStopSoundNames[randomIndex];
				eventData.Volume = ReelIndexVolume;
				eventData.Replace = false;
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
			}
		}
		
		// Assess each Anticipation Strategy to see what the delay time should be
		// New method for multiple Anticipation Strategies to determine a delay time
		public override float GetNextStopDelayTime(float baseDelay, int stopSpinReelOrderIndex)
		{
			float delayTime = baseDelay;
	
			foreach (AReelSetAnticipationStrategy anticipationStrategy in this.ReelSetAnticipationStrategies)
			{
				float delayLastFrame = delayTime;
				delayTime = anticipationStrategy.GetNextStopDelayTime(baseDelay, this, stopSpinReelOrderIndex);

				// Keeps the largest delay any strategy returns. Each strategy sees the original
				// base, not the running maximum.
				if(delayLastFrame > delayTime)
				{
					delayTime = delayLastFrame;
				}
			}

			return delayTime;
		}
		
		public override void ShowReelHighlight(ASlotReelStrategy slotReel)
		{
			foreach (ASlotReelHighlightStrategy slotReelHighlightStrategy in this.SlotReelHighlightStrategies)
			{
				slotReelHighlightStrategy.HighlightReel(slotReel);
			}
		}
		
		public override void ShowAnticipationEffect(int stopSpinReelOrderIndex)
		{
			// Track the delay time so know whether more than one Anticipation Strategy is trying set it
			float delayTime = 0f;

			if (slamStop == true)
			{
				return; // Slam Stop might have ocurred between coroutine being called and completing
			}

			foreach (AReelSetAnticipationStrategy anticipationStrategy in this.ReelSetAnticipationStrategies)
			{
				// Record delay time before
				float delayTimeLastFrame = delayTime;

				// Check for delay time
				delayTime = anticipationStrategy.GetNextStopDelayTime(delayTime, this, stopSpinReelOrderIndex);

				if(delayTimeLastFrame != delayTime)
				{
					// Stopped spining the next reel
					int slotReelIndex = this.StopSpinReelOrder[stopSpinReelOrderIndex+1];
					ASlotReelStrategy slotReel = this.SlotReelStrategies[slotReelIndex];

					anticipationStrategy.ShowAnticipationEffect(slotReel, this, stopSpinReelOrderIndex+1);
				}
			}
		}
		
		public override void StopAnticipationEffect()
		{
			foreach (AReelSetAnticipationStrategy anticipationStrategy in this.ReelSetAnticipationStrategies)
			{
				anticipationStrategy.StopAnticipationEffect();
			}
		}

		public override void ForceSlamStop()
		{
			this.slamStop = true;
		}

		public override void PositionForIntro()
		{
			for (int i = 0; i < this.IntroStartReelOrder.Count; ++i)
			{
				int slotReelIndex = this.IntroStartReelOrder[i];
				ASlotReelStrategy slotReel = this.SlotReelStrategies[slotReelIndex];

				// Intro sequence has each reel moving upwards and stopping when the bottom reel is in place on the next frame
				slotReel.PositionForIntro();
			}
		}
		
		public override IEnumerator PlayIntro()
		{
			// Wait for the intro start delay
			yield return new WaitForSeconds(IntroStartDelay);
			
			// Play an intro on each of the reels in order
			for (int i = 0; i < this.IntroStartReelOrder.Count; ++i) // Starts reel in specified order index
			{
				// Start the intro for the current reel
				int slotReelIndex = this.IntroStartReelOrder[i];
				ASlotReelStrategy slotReel = this.SlotReelStrategies[slotReelIndex];

				this.StartCoroutine(slotReel.PlayIntro());

				// Wait the specified delay
				if (i < (this.IntroStartReelOrder.Count - 1)) // Waits inbetween starting each reel
				{
					float delayTime = this.IntroStartReelsDelays[0];
					
					// Get the delay time from a list specified per index
					if (this.IntroStartReelsDelays.Count > i)
					{
						delayTime = this.IntroStartReelsDelays[i];
					}

					if (delayTime > 0)
					{
						yield return new WaitForSeconds(delayTime);
					}
				}
				
				// Wait for 1 frame for each reel to start moving
				yield return null;
			}
		}
		
		public override IEnumerator Fade(string[] parameters)
		{
			float duration = 0;

			if (parameters.Length > 0)
			{
				// float.Parse throws on bad input.
				duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
			}
			
			foreach (ASlotReelStrategy slotReel in this.slotReelStrategies)
			{
				StartCoroutine(slotReel.Fade(parameters));
			}

			yield return new WaitForSeconds(duration);
		}
		
		public override void ChangeActiveReelStrip(string[] parameters)
		{
			// parameter 1 - name of reel strip to use regular feature etc
			this.activeReelStrip = parameters[0];

			// parameter 2 - optional reel index if only need to change a single reel's strip
			int reelIndex = -1;
			if (parameters.Length > 1 && parameters[1] != null)
			{
				reelIndex = int.Parse(parameters[1]);
			}
				
			// Need to ensure can handle setting a new reelstrip during the middle of a spin (e.g. Beasts & Beauty free spins capital rainbow)
			// Won't do it for the stopping reels
			SpinMetaDataModelStrategy spinMetaDataModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>();
			IList<string> symbolNames = null;
			if (spinMetaDataModel != null && spinMetaDataModel.SymbolsAtIndexPosition != null)
			{
				symbolNames = spinMetaDataModel.SymbolsAtIndexPosition;
			}

			if (symbolNames != null)
			{
				int reelStripIndexCount = 0;
				foreach (ASlotReelStrategy slotReelStrategy in this.slotReelStrategies)
				{
					// A reelIndex of -1 means "all reels". Otherwise only the matching reel is
					// changed.
					if (reelIndex > -1 && reelStripIndexCount != reelIndex)
					{
						++reelStripIndexCount;
						continue;
					}
					
					List<List<string>> reelStrips = GE2GameManager.GetInstance().getCurrentStage().MetaData.ReelStrips.GetStrip(activeReelStrip);
					List<string> reelStripSymbolNames = reelStrips[reelStripIndexCount];
					List<int> reelStrip = reelStripSymbolNames.Select(symbolName => symbolNames.IndexOf(symbolName)).ToList();
					slotReelStrategy.ReelSpinStrategy.SetReelStrip(reelStrip);

					++reelStripIndexCount;
				}
			}
		}

		public int[][] GetSpinResultPaddingBefore(string activeReelStrip)
		{
			GameModel model = GE2GameManager.GetInstance().GameModel;
			SpinModelStrategy spinModel = model.ComponentModel.getModel<SpinModelStrategy>(this.spinModelStrategyName);
			SpinMetaDataModelStrategy spinMetaDataModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>();

			int[][] reelsBySymbolIndex = spinModel.ReelsBySymbolIndex;
			
			int[][] spinResultPaddingBefore = spinModel.SpinResultPaddingBefore;
			
			// Failsafe
			if (spinResultPaddingBefore == null)
			{
				// Falls back to one empty array per reel, so callers can index every reel. The
				// activeReelStrip argument is not used.
				spinResultPaddingBefore = new int[reelsBySymbolIndex.Length][];
				for (int i = 0; i < reelsBySymbolIndex.Length; ++i)
				{
					spinResultPaddingBefore[i] = new int[0]; // Empty array
				}
			}
			return spinResultPaddingBefore;
		}

		public int[][] GetSpinResultPaddingAfter(string activeReelStrip)
		{
			GameModel model = GE2GameManager.GetInstance().GameModel;
			SpinModelStrategy spinModel = model.ComponentModel.getModel<SpinModelStrategy>(this.spinModelStrategyName);
			SpinMetaDataModelStrategy spinMetaDataModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>();

			int[][] reelsBySymbolIndex = spinModel.ReelsBySymbolIndex;

			int[][] spinResultPaddingAfter = spinModel.SpinResultPaddingAfter;

			// Failsafe
			if (spinResultPaddingAfter == null)
			{
				spinResultPaddingAfter = new int[reelsBySymbolIndex.Length][];
				for (int i = 0; i < reelsBySymbolIndex.Length; ++i)
				{
					spinResultPaddingAfter[i] = new int[0]; // Empty array
				}
			}
			return spinResultPaddingAfter;
		}
	}
}
