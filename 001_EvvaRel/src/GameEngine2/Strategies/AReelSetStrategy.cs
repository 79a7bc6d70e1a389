using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// A reel set strategy.
	/// </summary>
	public abstract class AReelSetStrategy : AViewStrategy
	{
        /// <summary>
        /// Inits this reel set
        /// </summary>
        public abstract IEnumerator Init();

        /// <summary>
        /// Displays the outcome.
        /// </summary>
        public abstract IEnumerator DisplayOutcome();


        /// <summary>
        /// Reset this reel set.
        /// </summary>
        public abstract void Reset();


        /// <summary>
        /// Starts the spin.
        /// </summary>
        public abstract IEnumerator StartSpin();

        /// <summary>
        /// Gets the next start delay time.
        /// </summary>
        /// <returns>The next start delay time.</returns>
        /// <param name="baseDelay">Base delay.</param>
        /// <param name="nextReelIndex">Next reel index.</param>
        public abstract float GetNextStartDelayTime(float baseDelay, int nextReelIndex);


        /// <summary>
        /// Stops the spin.
        /// </summary>
        public abstract IEnumerator StopSpin();

        /// <summary>
        /// Gets the next stop delay time.
        /// </summary>
        /// <returns>The next stop delay time.</returns>
        /// <param name="baseDelay">Base delay.</param>
        /// <param name="stopSpinReelOrderIndex">Stop spin reel order index.</param>
        public abstract float GetNextStopDelayTime(float baseDelay, int stopSpinReelOrderIndex);


        /// <summary>
        /// Shows the anticipation effect.
        /// </summary>
        /// <param name="stopSpinReelOrderIndex">Stop spin reel order index.</param>
        public abstract void ShowAnticipationEffect(int stopSpinReelOrderIndex);


        /// <summary>
        /// Shows the reel highlight.
        /// </summary>
        /// <param name="slotReel">Slot reel.</param>
        public abstract void ShowReelHighlight(ASlotReelStrategy slotReel);


        /// <summary>
        /// Stops the anticipation effect.
        /// </summary>
        public abstract void StopAnticipationEffect();


        /// <summary>
        /// Forces the slam stop.
        /// </summary>
        public abstract void ForceSlamStop();


        /// <summary>
        /// Positions for intro.
        /// </summary>
        public abstract void PositionForIntro();

        /// <summary>
        /// Plays the intro.
        /// </summary>
        public abstract IEnumerator PlayIntro();


        /// <summary>
        /// Fade the specified parameters.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public abstract IEnumerator Fade(string[] parameters);

		
		/// <summary>
		/// Changes the active reel strip.
		/// </summary>
		/// <param name="newActiveStrip">New active strip.</param>
		public abstract void ChangeActiveReelStrip(string[] newActiveStrip);


        /// <summary>
        /// Called when a reel has completely stopped.
        /// </summary>
        /// <param name="slotReel">Slot reel.</param>
        public abstract void ReelStoppedCompleteCallback(ASlotReelStrategy slotReel);



		/// <summary>
		/// Gets or sets the slot reel strategies.
		/// </summary>
		/// <value>The slot reel strategies.</value>
		public virtual List<ASlotReelStrategy> SlotReelStrategies { get; set; }


		/// <summary>
		/// Gets or sets the reel stop sound strategies.
		/// </summary>
		/// <value>The reel stop sound strategies.</value>
		public virtual List<AReelStopSoundStrategy> ReelStopSoundStrategies { get; set; }
		
		
		/// <summary>
		/// Gets or sets the reel landing strategies.
		/// </summary>
		/// <value>The reel landing strategies.</value>
		public virtual List<AReelLandingStrategy> ReelLandingStrategies { get; set; }
		
		
		/// <summary>
		/// Gets or sets the reel set anticipation strategies.
		/// </summary>
		/// <value>The reel set anticipation strategies.</value>
		public virtual List<AReelSetAnticipationStrategy> ReelSetAnticipationStrategies { get; set; }
		
		
		/// <summary>
		/// Gets or sets the slot reel highlight strategies.
		/// </summary>
		/// <value>The slot reel highlight strategies.</value>
		public virtual List<ASlotReelHighlightStrategy> SlotReelHighlightStrategies { get; set; }
		
		
		/// <summary>
		/// Gets or sets the intro start delay.
		/// </summary>
		/// <value>The intro start delay.</value>
		public virtual float IntroStartDelay { get; set; }
		

		/// <summary>
		/// Gets or sets the intro start reels delays.
		/// </summary>
		/// <value>The intro start reels delays.</value>
		public virtual List<float> IntroStartReelsDelays { get; set; }
		

		/// <summary>
		/// Gets or sets the intro start reel order.
		/// </summary>
		/// <value>The intro start reel order.</value>
		public virtual List<int> IntroStartReelOrder { get; set; }
		

		/// <summary>
		/// Gets or sets the minimum stop spin delay.
		/// </summary>
		/// <value>The minimum stop spin delay.</value>
		public virtual float MinimumStopSpinDelay { get; set; }
		

		/// <summary>
		/// Gets or sets the start spin delays.
		/// </summary>
		/// <value>The start spin delays.</value>
		public virtual List<float> StartSpinDelays { get; set; }
		

		/// <summary>
		/// Gets or sets the start spin reel order.
		/// </summary>
		/// <value>The start spin reel order.</value>
		public virtual List<int> StartSpinReelOrder { get; set; }
		

		/// <summary>
		/// Gets or sets the stop spin delays.
		/// </summary>
		/// <value>The stop spin delays.</value>
		public virtual List<float> StopSpinDelays { get; set; }
		

		/// <summary>
		/// Gets or sets the stop spin reel order.
		/// </summary>
		/// <value>The stop spin reel order.</value>
		public virtual List<int> StopSpinReelOrder { get; set; }
		

		/// <summary>
		/// Gets or sets the reel stop sound names.
		/// </summary>
		/// <value>The reel stop sound names.</value>
		public virtual List<string> ReelStopSoundNames { get; set; }
		

		/// <summary>
		/// Gets or sets the reel index volume.
		/// </summary>
		/// <value>The reel index volume.</value>
		public virtual float ReelIndexVolume { get; set; }
		

		/// <summary>
		/// Gets or sets the play reel stop sound delay.
		/// </summary>
		/// <value>The play reel stop sound delay.</value>
		public virtual float PlayReelStopSoundDelay { get; set; }
	}
}
