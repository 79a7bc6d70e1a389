/*
 * Decides whether the stop of the next reel should be held back for anticipation, and shows and
 * removes the effect on that reel. While stopping reels, ReelSetStrategy asks GetNextStopDelayTime
 * at each stop-order position and keeps the largest delay. After each reel stops, it asks again
 * with a base of 0 and calls ShowAnticipationEffect on the next reel in stop order if the delay
 * changed. That method starts a coroutine that plays a sound, picks a win or lose prefab from the
 * symbol count, builds it, waits, then destroys it. StopAnticipationEffect, used on slam stop,
 * cancels the coroutine and the object and stops the sound.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using Object = UnityEngine.Object;
using GameObject = UnityEngine.GameObject;

/**
 * Anticipation criteria scenarios:
 * Overlay Anticipation (e.g. Wicked Walls Base Game)
 * - There is an anticipation time for the specified reel triggered by a specified symbol and certain reel stop conditions
 *   Implement via Anticipation Strategy
 * - Animation plays on top of the reels but does not cover any of the other visible reels/elements
 * - Reel index is passed to Anticipation Strategy which handles any reel specific anticipation components (e.g. different animations)
 *
 */

namespace GameEngine2.Strategies
{
	/// <summary>
	/// One instance handles one symbol; ReelSetStrategy holds a list of these and asks each in
	/// turn.
	/// </summary>
	public class ReelSetAnticipationStrategy : AReelSetAnticipationStrategy
	{
		/// <summary>
		/// Shared by ShowAnticipationEffect and StopAnticipationEffect so a slam stop can cancel
		/// the running effect; set back to null when the routine finishes.
		/// </summary>
		protected Coroutine anticipationEffectCoroutine;
		protected GameObject anticipationObject;
		protected string anticipationSoundName;
		protected string symbolName = string.Empty;
		/// <summary>
		/// Symbol counts are ints compared against these floats; SetMinimumAnticipationSymbolCount
		/// only ever writes whole numbers.
		/// </summary>
		protected float minimumAnticipationSymbolCount = 2;
		protected float minimumTriggeringSymbolCount = 3;
		/// <summary>
		/// Holds stop-order positions, not reel indices; with an empty list GetNextStopDelayTime
		/// never adds a delay.
		/// </summary>
		protected List<int> validIndices = new List<int>();
		protected float anticipationDelay = 2;
		protected float anticipationDestroyDelay = 1;
		protected string anticipationBundleName = "main";
		/// <summary>
		/// Indexed by reel index, with element 0 as the fallback when the list is shorter than the
		/// reel index.
		/// </summary>
		protected List<string> anticipationWinPathNames = new List<string>() { "Prefabs/Reels/AnticipationWinEffect White" };
		protected List<string> anticipationLosePathNames = new List<string>() { "Prefabs/Reels/AnticipationLoseEffect White" };
		protected float anticipationEffectZ = 430;

		public ReelSetAnticipationStrategy()
		{
		}

		public override string SymbolName
		{
			get { return symbolName; }
			set { symbolName = value; }
		}
		
		public override float MinimumAnticipationSymbolCount
		{
			get { return minimumAnticipationSymbolCount;}
			set { minimumAnticipationSymbolCount = value; }
		}

		public override float MinimumTriggeringSymbolCount
		{
			get { return minimumTriggeringSymbolCount;}
			set { minimumTriggeringSymbolCount = value; }
		}

		public override List<int> ValidIndices
		{
			get { return validIndices;}
			set { validIndices = value; }
		}

		public override float AnticipationDelay 
		{
			get { return anticipationDelay; } 
			set { anticipationDelay = value; }
		}

		public override float AnticipationDestroyDelay
		{
			get { return anticipationDestroyDelay; }
			set { anticipationDestroyDelay = value; }
		}

		public override string AnticipationBundleName 
		{
			get { return anticipationBundleName; } 
			set {anticipationBundleName = value;}
		}

		public override List<string> AnticipationWinPathNames 
		{
			get { return anticipationWinPathNames; } 
			set {anticipationWinPathNames = value;}
		}

		public override List<string> AnticipationLosePathNames 
		{
			get { return anticipationLosePathNames; } 
			set {anticipationLosePathNames = value;}
		}

		public override string AnticipationSoundName
		{
			get { return anticipationSoundName; }
			set { anticipationSoundName = value; }
		}

		public override float AnticipationEffectZ
		{
			get { return anticipationEffectZ; }
			set { anticipationEffectZ = value; }
		}
		
		/// <summary>
		/// Example: ValidIndices {1,2}, minimum 2, AnticipationDelay 2, baseDelay 0.25. At position
		/// 1, the symbols on reels StopSpinReelOrder[0] and [1] are counted, and two matches return
		/// 2.25.
		/// </summary>
		public override float GetNextStopDelayTime(float baseDelay, AReelSetStrategy reelSet, int stopSpinReelOrderIndex)
		{
			float delayTime = baseDelay;

			int symbolCount = 0;

			if (ValidIndices.Contains(stopSpinReelOrderIndex) == false)
			{
				return delayTime;
			}

			// Uses <= so the reel at the current position counts too.
			for (int i = 0; i <= stopSpinReelOrderIndex; ++i)
			{
				int slotReelIndex = reelSet.StopSpinReelOrder[i];
				ASlotReelStrategy slotReel = reelSet.SlotReelStrategies[slotReelIndex];
				symbolCount += slotReel.SymbolCount(this.SymbolName);
			}

			if (symbolCount >= this.MinimumAnticipationSymbolCount)
			{
				// When ReelSetStrategy.ShowAnticipationEffect chains strategies, the first match
				// turns base 0 into 2. A second strategy with delay 2 then gets base 2, fails this
				// test, returns 2 unchanged, and so shows no second effect.
				if(AnticipationDelay > baseDelay) // Only set if has not previously been set (GetNextDelay could be called multiple times by different Anticipation Strategies)
				{
					delayTime = baseDelay + AnticipationDelay;
					
					// Optional validation strategy to determine whether this anticipation strategy should be used
					if (ValidateAnticipationStrategy != null)
					{
						// Receives the next stop-order position; a refusal falls back to the
						// unchanged base delay.
						if(ValidateAnticipationStrategy.Activate(stopSpinReelOrderIndex+1) == false)
							delayTime = baseDelay; // Use default base delay
					}
				}
			}

			return delayTime;
		}

		/// <summary>
		/// Here the validator receives the reel index instead of a stop-order position, and the art
		/// event is dispatched before the coroutine starts.
		/// </summary>
		public override void ShowAnticipationEffect(ASlotReelStrategy slotReel, AReelSetStrategy reelSet, int stopSpinReelOrderIndex)
		{
			// Optional validation strategy to determine whether this anticipation strategy should be used
			if(ValidateAnticipationStrategy != null)
			{
				if(ValidateAnticipationStrategy.Activate(slotReel.ReelIndex) == false) { return; }
			}
			
			// Anticipation Effect For Each Reel
			GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.REEL_ANTICIPATING, slotReel.ReelIndex);

			this.anticipationEffectCoroutine = this.StartCoroutine(this.coCreateAnticipationRoutine(slotReel, reelSet, stopSpinReelOrderIndex));
		}

		/// <summary>
		/// The sound is dispatched even when no spin data exists, and then no visual is built.
		/// </summary>
		protected IEnumerator coCreateAnticipationRoutine(ASlotReelStrategy slotReel, AReelSetStrategy reelSet, int stopSpinReelOrderIndex)
		{
			// Determine if this qualifies for an anticipation effect
			int symbolCount = 0;

			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
			eventData.SoundName = this.AnticipationSoundName;
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);

			var spinModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinModelStrategy>();
			if (spinModel != null && spinModel.ReelsBySymbolIndex != null)
			{
				var reelsBySymbolIndex = spinModel.ReelsBySymbolIndex;
				slotReel.ReelBySymbolIndex = reelsBySymbolIndex[slotReel.ReelIndex];
				
				string assetPath = string.Empty;
				
				for (int i = 0; i <= stopSpinReelOrderIndex; ++i) // Calculate the symbol count for all stopped reels
				{
					int slotReelIndex = reelSet.StopSpinReelOrder[i];
					ASlotReelStrategy tempSlotReel = reelSet.SlotReelStrategies[slotReelIndex];
					symbolCount += tempSlotReel.SymbolCount(this.SymbolName);
				}
				
				// Example: MinimumTriggeringSymbolCount 3 with three matches on the stopped reels
				// gives the win prefab; two matches gives the lose prefab.
				if (symbolCount >= this.MinimumTriggeringSymbolCount) // Check if was a winning anticipation
				{
					assetPath = this.AnticipationWinPathNames.Count > slotReel.ReelIndex ? this.AnticipationWinPathNames[slotReel.ReelIndex] : this.AnticipationWinPathNames[0];
				}
				else // Gone into anticipation but none were found 
				{
					assetPath = this.AnticipationLosePathNames.Count > slotReel.ReelIndex ? this.AnticipationLosePathNames[slotReel.ReelIndex] : this.AnticipationLosePathNames[0];
				}
				
				// Create Anticipation
				Vector3 position = slotReel.CenterPosition;
				position.z = AnticipationEffectZ;

				// A Y of 0 keeps the reel centre's Y, so the iPad offset applies only when a Y is
				// set.
				if (this.AnticipationEffectY != 0)
				{
					position.y = AnticipationEffectY;
					
					if (DorveRo.Network.Device.IsRunningOnIPad())
					{
						position.y += AnticipationEffectYiPadOffset;
					}
				}

				// Yields until the build finishes; a null result leaves anticipationObject unset,
				// and the removal step is skipped.
				yield return GameObjectUtilities.BuildGameObject(this.AnticipationBundleName, assetPath,
					delegate(GameObject returnValue)
					{
						if (returnValue != null)
							this.anticipationObject = returnValue;
					}, null, position, GameObjectUtilities.LAYER.UI);

				// Wait Delay
				yield return new WaitForSeconds(this.AnticipationDelay);

				// Remove it
				if (this.anticipationObject != null)
				{
					// The delayed destroy lets the effect linger AnticipationDestroyDelay seconds.
					// The field is cleared at once so StopAnticipationEffect cannot destroy it
					// again.
					Object.Destroy(this.anticipationObject, this.AnticipationDestroyDelay);
					this.anticipationObject = null;
				}

				this.anticipationEffectCoroutine = null;
			}
		}

		/// <summary>
		/// Safe to call with nothing running, because both handles are null-checked; the stop-sound
		/// event is sent in every case.
		/// </summary>
		public override void StopAnticipationEffect()
		{
			if (this.anticipationEffectCoroutine != null) 
			{
				this.StopCoroutine(this.anticipationEffectCoroutine);
				this.anticipationEffectCoroutine = null;
			}
			
			if (this.anticipationObject != null) 
			{
				Object.Destroy(this.anticipationObject);
				this.anticipationObject = null;
			}

			SoundEventData eventData = new SoundEventData();
			eventData.Handler = SoundEventData.SoundEventHandler.StopSoundEffect;
			eventData.SoundName = this.AnticipationSoundName;
			GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
		}

		/// <summary>
		/// Replaces the list rather than appending. Example: {"1","x","3"} gives [1,3], because
		/// entries that fail to parse are skipped.
		/// </summary>
		public override void SetValidIndices(string[] parameters)
		{
			ValidIndices = new List<int>();
			foreach (string string_parameter in parameters)
			{
				int int_parameter;
				bool success = Int32.TryParse(string_parameter, out int_parameter);
				if (success == true)
				{
					ValidIndices.Add(int_parameter);
				}
			}
		}

		/// <summary>
		/// Reads only the first parameter; an empty array or a failed parse keeps the current
		/// value.
		/// </summary>
		public override void SetMinimumAnticipationSymbolCount(string[] parameters)
		{
			if(parameters.Length > 0)
			{
				int int_parameter;
				bool success = Int32.TryParse(parameters[0], out int_parameter);
				if (success == true)
				{
					this.MinimumAnticipationSymbolCount = int_parameter;
				}
			}
		}
	}
}
