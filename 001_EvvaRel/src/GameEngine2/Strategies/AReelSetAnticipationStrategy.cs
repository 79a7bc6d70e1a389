using UnityEngine;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// A reelset anticipation strategy.
	/// </summary>
	public abstract class AReelSetAnticipationStrategy : AViewStrategy
	{

		/// <summary> Gets the name of the symbol. </summary>
		/// <value> The name of the symbol. </value>
		public virtual string SymbolName { get; set; }
		
		
		/// <summary> Gets the minimum anticipation symbol count. </summary>
		/// <value> The minimum anticipation symbol count. </value>
		public virtual float MinimumAnticipationSymbolCount { get; set; }

		/// <summary> Gets the minimum symbol count triggered </summary>
		/// <value> the minimum triggered symbol count </value>
		public virtual float MinimumTriggeringSymbolCount { get; set; }
		
		/// <summary> Gets the valid indices. </summary>
		/// <value> The valid indices. </value>
		public virtual List<int> ValidIndices { get; set; }
		
		
		/// <summary>
		/// Delays before the anticipation effect shows and before it is destroyed; their unit is
		/// left to the implementation.
		/// </summary>
		public virtual float AnticipationDelay { get; set; }
		
		
		public virtual float AnticipationDestroyDelay { get; set; }
		
		
		/// <summary>
		/// Bundle that the anticipation effect assets are built from.
		/// </summary>
		public virtual string AnticipationBundleName { get; set; }
		
		
		public virtual List<string> AnticipationWinPathNames { get; set; }
		
		
		public virtual List<string> AnticipationLosePathNames { get; set; }
		
		
		public virtual string AnticipationSoundName { get; set; }
		
		
		/// <summary>
		/// Placement of the anticipation effect. Y also has the separate
		/// AnticipationEffectYiPadOffset value.
		/// </summary>
		public virtual float AnticipationEffectZ { get; set; }
		
		
		public virtual float AnticipationEffectY { get; set; }
		
		
		public virtual float AnticipationEffectYiPadOffset { get; set; }

		/// <summary>
		/// Optional check made per reel. ValidateReelLockStrategy answers false when no lock model
		/// or no possible locks exist, and for reels listed as overlay reels.
		/// </summary>
		public virtual AValidateReelAnticipationStrategy ValidateAnticipationStrategy {get;set;}
		

		/// <summary>
		/// Gets the next stop delay time.
		/// </summary>
		/// <returns>The next stop delay time.</returns>
		/// <param name="baseDelay">Base delay.</param>
		/// <param name="reelSet">Reel set.</param>
		/// <param name="stopSpinReelOrderIndex">Stop spin order index.</param>
		public abstract float GetNextStopDelayTime(float baseDelay, AReelSetStrategy reelSet, int stopSpinReelOrderIndex);
		

		/// <summary>
		/// Shows the anticipation effect.
		/// </summary>
		/// <param name="slotReel">Slot reel.</param>
		/// <param name="stopSpinReelOrderIndex">Stop spin reel order index.</param>
		public abstract void ShowAnticipationEffect(ASlotReelStrategy slotReel, AReelSetStrategy reelSet, int stopSpinReelOrderIndex);


		/// <summary>
		/// Stops the anticipation effect.
		/// </summary>
		public abstract void StopAnticipationEffect();


        /// <summary>
        /// Sets the valid indices for anticipation to show
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public abstract void SetValidIndices(string[] parameters);

        /// <summary>
        /// Sets the minimum symbols needs to be reached to given anticipation
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public abstract void SetMinimumAnticipationSymbolCount(string[] parameters);
	}
}
