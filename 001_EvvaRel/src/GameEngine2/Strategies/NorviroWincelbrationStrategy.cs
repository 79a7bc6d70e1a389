/*
 * Plays a win celebration sized to the win. Play divides TotalPayout by the line bet stored under
 * "LastBet" and picks the threshold whose Max per payline is the smallest value above that ratio.
 * It plays that threshold's Level sound, takes the sound's length as the display duration and
 * starts coShowWinRollUp. The roll-up loads the explosion and text effects, pauses any music,
 * counts the duration down, then updates the chip display, clears the effects and resumes the
 * music. isWinPlaying is shared: clearing it through ClearEffects or IsPlaying ends the countdown
 * early, and coFinishWinDisplay waits on it before reporting that the display has finished.
 */
namespace GameEngine2.Strategies
{
	using GameEngine2;
	using EvvaRel.Audio;
	using static GameEngine2.GameEvents;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using UnityEngine;
	
	[AddComponentMenu("GameEngine2/Payout/NorviroWincelbrationStrategy")]
	public class NorviroWincelbrationStrategy : WinCelebrationStrategy
	{
		/// <summary>
		/// Length in milliseconds, used when the sound list gives no usable length.
		/// </summary>
		public const int DEFAULT_SOUND_LENGTH = 1000; // 1s
		protected bool isWinPlaying = false;
		/// <summary>
		/// Seconds of the display duration held back from the roll-up, so the final number stays on
		/// screen.
		/// </summary>
		protected float  textDisplayMinimumSecs = 0.5f;
		
		/// <summary>
		/// Kept so the next Play can stop the previous celebration sound before starting a new one.
		/// </summary>
		protected string previousSoundEffect = String.Empty;
		
		public NorviroWincelbrationStrategy() : base() {
		}
		
		public float TextDisplayMinimumSecs {
			get {
				return this.textDisplayMinimumSecs;	
			}
			
			set {
				this.textDisplayMinimumSecs = value;	
			}
		}
		
		public void StopOldSoundEffect( ) {
			if (String.IsNullOrEmpty(previousSoundEffect)) {
				return;
			}
			
			SoundEventData soundEvent = new SoundEventData( );
			soundEvent.Handler = SoundEventData.SoundEventHandler.StopSoundEffect;
			soundEvent.SoundName = this.previousSoundEffect;
			
			GameEngine2.GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, soundEvent);
			
			previousSoundEffect = String.Empty;
		}
		
		protected IEnumerator coShowWinRollUp( long totalWin)
		{
			GameObject explosionEffectObject = null;
			
			yield return GameEngine2.GameObjectUtilities.BuildAndAnchorGameObject(
				this.BundleName, 
				MediumWinExplosionEffectPathName, 
				delegate(GameObject returnValue) {
				if (returnValue != null) {
					explosionEffectObject = returnValue;
					AddObjectToClearList(explosionEffectObject);
					explosionEffectObject.transform.localPosition = new Vector3(0.0f,0.0f,ChipEffectZOffset);
				}
			}, NinePointAnchor.Location.MiddleCenter
			); 
			
			GameObject textEffectObject = null;
			yield return GameEngine2.GameObjectUtilities.BuildAndAnchorGameObject(
				this.BundleName, 
				MediumWinTextEffectPathName, 
				delegate(GameObject returnValue) {
				if (returnValue != null) {
					// A 3s duration with a 0.5s minimum rolls up over 2.5s, while a 0.4s duration
					// uses the full 0.4s.
					float rollupDuration = (this.UpdateChipDisplayDuration > this.TextDisplayMinimumSecs) ? (this.UpdateChipDisplayDuration - this.TextDisplayMinimumSecs) : this.UpdateChipDisplayDuration;
					textEffectObject = returnValue;
					textEffectObject.SetActive(false);
					RollUpTextField rollupText = textEffectObject.GetComponent<RollUpTextField>();
					AddObjectToClearList(textEffectObject);
					
					rollupText.SetRollUpTarget(totalWin, false);
					rollupText.SetLerpTargetTime( ( decimal ) rollupDuration );
					
					textEffectObject.transform.localPosition = new Vector3(0.0f,0.0f,TextEffectZOffset);
				}
			}, NinePointAnchor.Location.MiddleCenter
			);
			
			if (textEffectObject != null){
				PlaySoundEffect(this.ChipWinSmallSoundName);
				StartCoroutine(coWinShowText(textEffectObject));
			}

            isWinPlaying = true;
			// Countdown step in seconds; a 2.0s duration ends after eight steps.
			float decr = 0.25f;
            bool isMusicPlaying = SoundManager.GetInstance().IsMusicPlaying();

            if (isMusicPlaying)
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, new SoundEventData(SoundEventData.SoundEventHandler.PauseMusic, null));
            }

			// Exits early once isWinPlaying is cleared; a duration of 0 skips the wait entirely.
			while (isWinPlaying && this.UpdateChipDisplayDuration > 0.0f)
			{
				yield return new WaitForSeconds(decr);
				this.UpdateChipDisplayDuration -= decr;
			}
			EventManager.OnUpdateChipDisplay(true, true);
			this.ClearEffects();

            if (isMusicPlaying)
            {
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, new SoundEventData(SoundEventData.SoundEventHandler.ResumeMusic, null));
            }
		}

		public override bool IsPlaying
		{
			get { return isWinPlaying; }
			set { isWinPlaying = value; }
		}

		/// <summary>
		/// Starts the finishing coroutine and returns after one frame, without waiting for it to
		/// complete.
		/// </summary>
		public IEnumerator FinishWinDisplay()
		{
			StartCoroutine(coFinishWinDisplay());
			yield return null;
		}

		protected IEnumerator coFinishWinDisplay()
		{
			// Wait until counting is over.
			while(this.isWinPlaying == true)
			{
				yield return new WaitForSeconds(0.05f);
			}

			// Set the display so that we get the actual winnings.
			EventManager.OnUpdateChipDisplay(true, true);

			// Send out the OnFinishWinDisplay event.
			GE2GameManager.GetInstance().Events.DispatchEvent (CoreEvents.OutcomeDisplayFinished, "OnFinishWinDisplay");
			
			yield return null;
		}

		/// <summary>
		/// Looks the sound up in the stage's sound list and parses its fifth entry as milliseconds.
		/// It returns 0 when the name, the list or the entry is missing, and DEFAULT_SOUND_LENGTH
		/// when there are fewer than five entries or the value does not parse.
		/// </summary>
		public int GetSoundLength( string soundName ) {
			
			if (
				String.IsNullOrEmpty(soundName)
				|| GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList == null
				|| GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey(soundName) == false 
				) {
				Trace.TraceError( soundName + " does not exist!" );
				return 0; // No soundname found.
			}
			List<string> param =  GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList[soundName];
			if (param.Count < 5) {
				Trace.TraceWarning( soundName + " does not contain length information! Use default value." );
				return NorviroWincelbrationStrategy.DEFAULT_SOUND_LENGTH; // 1S
			}
			
			int result; 
			
			if ( Int32.TryParse(param[4],out result) == true ) {
				return result;
			} else {
				Trace.TraceWarning( soundName + " parse error, use default length." );
			}
			
			return NorviroWincelbrationStrategy.DEFAULT_SOUND_LENGTH;
		}
		
		public override IEnumerator Play() {
			long totalWinnings =  GameEngine2.GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", 0); 
			if (totalWinnings > 0) {
				int lastBetIndex = PlayerPrefs.GetInt("LastBet", 0);
				long lastPaylineWager = this.lineBets[lastBetIndex].value;
				// Win as a multiple of the line bet; a payout of 500 on a line bet of 10 gives 50.
				float winAmount = (float)totalWinnings / lastPaylineWager;
				GameEngine2.ModelStrategies.SpinMetaDataModelStrategy SpinMetaData = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<GameEngine2.ModelStrategies.SpinMetaDataModelStrategy>(String.Empty, String.Empty, true);
				if (SpinMetaData != null) {
					// Tracks the floored smallest comparison value found so far. With Max values
					// 1000 and 3000 and 20 paylines, the comparisons are 50 and 150, so a win of
					// 40 picks 50 and a win of 60 picks 150.
					long largestValue = long.MaxValue;
					int largestValueIndex = -1;
					
					for( int i = 0; i < SpinMetaData.WinCelebrationThresholds.Entries.Length; i++)
					{
						// we want to base off the same value they see from the number of paylines not the total winnings array.
						int numberOfPaylines = GE2GameManager.GetInstance().GameModel.GameConfiguration.GameData.NumberOfPaylines;
						
						float comparisonValue = Math.Abs(SpinMetaData.WinCelebrationThresholds.Entries[i].Max) / numberOfPaylines;
						if ( winAmount < comparisonValue
						    && comparisonValue < largestValue
						    )
						{
							largestValueIndex = i;
							largestValue = Mathf.FloorToInt(comparisonValue);
						}
					}
				
					string soundName = String.Empty;
					// When no threshold lies above the win, only an error is traced, and neither
					// the sound nor the roll-up starts.
					if ( largestValueIndex >= 0 && largestValueIndex < SpinMetaData.WinCelebrationThresholds.Entries.Length ) {
						soundName = SpinMetaData.WinCelebrationThresholds.Entries[largestValueIndex].Level;
						StopOldSoundEffect();
						PlaySoundEffect(soundName);
						previousSoundEffect = soundName ;
						// Milliseconds converted to seconds; an unknown sound gives 0, so the
						// roll-up countdown ends at once.
						UpdateChipDisplayDuration = GetSoundLength( soundName ) / 1000f;
						
						isWinPlaying = true;
						StartCoroutine(coShowWinRollUp(totalWinnings));
					} else {
						Trace.TraceError( "Index out of bound! largestValueIndex = " + largestValueIndex + " (limit=" + SpinMetaData.WinCelebrationThresholds.Entries.Length + ")" );	
					}
					
				}
			}
			yield return null;
		}

        public override void ClearEffects()
        {
            // Clearing the flag also ends any running countdown in coShowWinRollUp and releases
            // coFinishWinDisplay.
            isWinPlaying = false;
            base.ClearEffects();
        }
	}
}
