/*
 * Keeps one named symbol's depth ordered along a reel. Every slot holding SymbolName gets z = top
 * slot z + ZDelta × slot index, plus an offset for outcome slots. Init records the first slot's
 * position and applies FinalZOffset. Most spin phases reset to plain stacking with no offset.
 * DoEndingDelay runs BringToFront, which waits InitialDelay, applies InitialZOffset, waits
 * FinalDelay and then applies FinalZOffset. runningCoroutines holds one running enumerator per
 * reel spin strategy, so a new start or spin cancels the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public class GarvetraAdjustSlotSymbolDepthStrategy: AReelSpinSubStrategy
    {
		#region protected variables
		protected string symbolName;
		protected float initialDelay;
		protected float initialZOffset;
		protected float finalDelay;
		protected float finalZOffset;
		/// <summary>
		/// Holds the enumerator handed to StartCoroutine, keyed by spin strategy, so StopCoroutine
		/// can target that same run later.
		/// </summary>
		protected Dictionary<AReelSpinStrategy, IEnumerator> runningCoroutines = new Dictionary<AReelSpinStrategy, IEnumerator>();
		protected Vector3 topSlotSymbolPosition = new Vector3();
		/// <summary>
		/// With the default -1, each later slot index sits one unit lower in z than the slot before
		/// it.
		/// </summary>
		protected float zDelta = -1f;
		#endregion
		
		public GarvetraAdjustSlotSymbolDepthStrategy() : base()
        {
        }
        
		#region overrides
		
        public override void Init( AReelSpinStrategy baseStrategy )
        {
            if ( baseStrategy == null || baseStrategy.SlotReelStrategy == null || baseStrategy.SlotReelStrategy.SlotSymbolStrategies == null )
            	return;

			// Slot 0 is the reference. Only its z is used when positions are computed later.
			ASlotSymbolStrategy topSlotSymbolStrategy = baseStrategy.SlotReelStrategy.SlotSymbolStrategies[0];
			
			if ( topSlotSymbolStrategy != null )
			{
				TopSlotSymbolPosition = topSlotSymbolStrategy.LocalPosition;
			}
			
			adjustSlotSymbolZValues( baseStrategy, FinalZOffset );
        }
        #endregion
        
        #region protected methods

		// this coroutine is used when not interuppting the spin|stop.
		protected IEnumerator StartBringToFrontCoroutine( AReelSpinStrategy baseStrategy )
		{
			// Cancels any earlier run for this reel before the new one is registered, so two runs
			// never fight over z.
			StopBringToFrontCoroutine( baseStrategy );
			
			IEnumerator enumerator = BringToFront( baseStrategy );
			
			runningCoroutines[baseStrategy] = enumerator;
			
			// Yields until BringToFront finishes, so DoEndingDelay waits through both delays.
			yield return StartCoroutine( enumerator );
		}
		
		// this is called when the spin|stop is interrupted, to force us to stop our own coroutine
		protected void StopBringToFrontCoroutine( AReelSpinStrategy baseStrategy )
		{
			// An unknown key is ignored, so calling this when nothing is running is harmless.
			if ( runningCoroutines.ContainsKey( baseStrategy ) )
			{
				if ( runningCoroutines[baseStrategy] != null )
					StopCoroutine( runningCoroutines[baseStrategy] );
				
				runningCoroutines.Remove( baseStrategy );
			}
		}
		
		// the actual bringtofront coroutine
		protected IEnumerator BringToFront( AReelSpinStrategy baseStrategy )
		{
			// A delay of zero or less skips the wait, and the offset applies in the same frame.
			if ( InitialDelay > 0f )
			{
				yield return new WaitForSeconds( InitialDelay );
			}
			
			adjustSlotSymbolZValues( baseStrategy, InitialZOffset );
			
			if ( FinalDelay > 0f )
			{
				yield return new WaitForSeconds( FinalDelay );
			}
			
			adjustSlotSymbolZValues( baseStrategy, FinalZOffset );
		}
		
		protected void adjustSlotSymbolZValues( AReelSpinStrategy baseStrategy, float zOffset = 0f)
		{
			if ( baseStrategy == null || baseStrategy.SlotReelStrategy == null || baseStrategy.SlotReelStrategy.SlotSymbolStrategies == null )
            	return;

			List<ASlotSymbolStrategy> strategies = baseStrategy.SlotReelStrategy.SlotSymbolStrategies;
			
			for ( int i = 0; i < strategies.Count; i++ )
			{
				ASlotSymbolStrategy slotSymbolStrategy = strategies[i];
				
				// Slots showing other symbols keep whatever z they already have.
				if ( slotSymbolStrategy != null && slotSymbolStrategy.CurrentSymbolName == SymbolName )
				{
					float zFinal = 0f;
					
					// only apply the z offset to outcome slots, not to the padding slots above/below them
					if ( i >= baseStrategy.SlotReelStrategy.BeforeOutcomeSymbolsCount && i < strategies.Count-baseStrategy.SlotReelStrategy.AfterOutcomeSymbolsCount )
					{
						zFinal = zOffset;
					}

					Vector3 finalPosition = slotSymbolStrategy.LocalPosition;
					// Example: top z 0, ZDelta -1, index 3, offset -5 gives z = 0 − 3 − 5 = −8.
					finalPosition.z = TopSlotSymbolPosition.z + (ZDelta * i) + zFinal;
					slotSymbolStrategy.LocalPosition = finalPosition;
				}
			}
		}
        #endregion
        
        #region public properties
		public string SymbolName
		{
			get{ return symbolName; }
			set{ symbolName = value; }
		}

		public Vector3 TopSlotSymbolPosition
		{
			get{ return topSlotSymbolPosition; }
			set{ topSlotSymbolPosition = value; }
		}
		
		public float ZDelta
		{
			get{ return zDelta; }
			set{ zDelta = value; }
		}

		public float InitialDelay
		{
			get{ return initialDelay; }
			set{ initialDelay = value; }
		}		
		
		public float InitialZOffset
		{
			get{ return initialZOffset; }
			set{ initialZOffset = value; }
		}
		
		public float FinalDelay
		{
			get{ return finalDelay; }
			set{ finalDelay = value; }
		}		
		
		public float FinalZOffset
		{
			get{ return finalZOffset; }
			set{ finalZOffset = value; }
		}
		#endregion
		
		#region AReelSpinSubStrategy overrides
		
		/// <summary>
		/// Cancels a pending bring-to-front first, so the delayed offset cannot land after the
		/// reset to plain stacking.
		/// </summary>
		public override IEnumerator StartSpin( AReelSpinStrategy baseStrategy )
		{
			StopBringToFrontCoroutine( baseStrategy );
			adjustSlotSymbolZValues( baseStrategy );

			yield return null;
		}
		
		public override IEnumerator ContinueSpin( AReelSpinStrategy baseStrategy )
		{		
			adjustSlotSymbolZValues( baseStrategy );

			yield return null;
		}
		
        /// <summary>
        /// The index and padding arrays are not used. Only the plain stacking is reapplied.
        /// </summary>
        public override IEnumerator StopSpin ( AReelSpinStrategy baseStrategy, int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter)
        {
			adjustSlotSymbolZValues( baseStrategy );
			
			yield return null;
        }

		public override IEnumerator DoSpinBeginning( AReelSpinStrategy baseStrategy )
		{
			adjustSlotSymbolZValues( baseStrategy );
			yield return null;
		}
		
		public override IEnumerator DoSpinMiddle( AReelSpinStrategy baseStrategy )
		{
			adjustSlotSymbolZValues( baseStrategy );
			yield return null;
		}

		/// <summary>
		/// Leaves positions untouched in this phase.
		/// </summary>
		public override IEnumerator DoSpinEnding( AReelSpinStrategy baseStrategy )
		{
			yield return null;
		}

		/// <summary>
		/// The only phase that starts the delayed two-step offset.
		/// </summary>
		public override IEnumerator DoEndingDelay ( AReelSpinStrategy baseStrategy )
		{
			yield return StartBringToFrontCoroutine( baseStrategy );
		}

		public override IEnumerator PlayIntro( AReelSpinStrategy baseStrategy )
		{
			adjustSlotSymbolZValues( baseStrategy );
			
			yield return null;
		}
		#endregion

		/// <summary>
		/// Skips both delays and jumps straight to the final offset, cancelling any run in
		/// progress.
		/// </summary>
		public void BringSymbolsToFront( AReelSpinStrategy baseStrategy )
		{
			StopBringToFrontCoroutine( baseStrategy );
			adjustSlotSymbolZValues( baseStrategy, FinalZOffset );
		}
	}
}
