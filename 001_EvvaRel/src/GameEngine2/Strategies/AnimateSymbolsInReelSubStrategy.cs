/*
 * Plays a landing animation on reel symbols once the reel stops. Init attaches one
 * AnimateSymbolSubStrategy to each symbol object, so Init must run before OnReelStop. On stop, a
 * symbol animates only if its name is listed, its current visual is active and every landing
 * condition accepts it. The animation runs either through the first child Animator or through that
 * symbol's sub-strategy. Each animated symbol can also dispatch a sound event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
    public class AnimateSymbolsInReelSubStrategy : ASlotReelSubStrategy
    {
        protected bool useChildAnimator;
        /// <summary>
        /// Filled by Init with one entry for each symbol on the reel. OnReelStop looks symbols up
        /// by key, so the reel's symbol list must be the same one Init saw.
        /// </summary>
        protected Dictionary<ASlotSymbolStrategy, AnimateSymbolSubStrategy> animationStrategies;

        protected List<AAnimateSymbolsInReelConditionStrategy> animateOnLandingConditions = new List<AAnimateSymbolsInReelConditionStrategy>();
        
        #region ASlotReelSubStrategy properties
        public AnimateSymbolSubStrategy AnimateStrategyToUse
        {
            get;
            set;
        }

        public List<string> SymbolsToAnimate
        {
            get;
            set;
        }

        public string AnimatorPath
        {
            get;
            set;
        }
        
        public string AnimationName
        {
            get;
            set;
        }
        
        public string AudioName
        {
            get;
            set;
        }
        
        public bool UseChildAnimator
        {
			get { return useChildAnimator;}
			set { useChildAnimator = value; }
        }
        
        public List<AAnimateSymbolsInReelConditionStrategy> AnimateOnLandingConditions
        	{
        		get{ return animateOnLandingConditions; }
        		set{ animateOnLandingConditions = value; }
        	}

        #endregion
		
		protected void AnimateSymbolFromGameObjectChild ( ASlotSymbolStrategy symbol )
		{
			// Finds the first Animator on the symbol object or its children. If none is found,
			// nothing plays and no error occurs.
			Animator animator = symbol.SlotSymbolObject.GetComponentInChildren<Animator>();
            if (animator != null)
			{
				animator.Play( AnimationName );
			}
		}
        
        public override void Init (ASlotReelStrategy slotReelStrategy)
        {
            SlotReelStgy = slotReelStrategy;
            animationStrategies = new Dictionary<ASlotSymbolStrategy, AnimateSymbolSubStrategy>();
            foreach (ASlotSymbolStrategy symbol in slotReelStrategy.SlotSymbolStrategies)
            {
                // A new component is added on every Init call. AnimatorPath is copied before Init
                // so the sub-strategy already has it when it initialises.
                AnimateSymbolSubStrategy strategy = symbol.SlotSymbolObject.AddComponent<AnimateSymbolSubStrategy> ();
                strategy.AnimatorPath = AnimatorPath;
                strategy.Init( symbol);
				animationStrategies.Add( symbol, strategy );
            }
        }
        
        public override IEnumerator OnReelStart ()
        {
        	yield return null;
        }
        
        public override IEnumerator OnReelStop ()
        {
            foreach (ASlotSymbolStrategy symbol in SlotReelStgy.SlotSymbolStrategies)
            {
                // Symbols with RowIndex -1, unlisted names, or an inactive current visual are
                // skipped. Because && short-circuits, the conditions run only for symbols that
                // pass the cheaper checks.
                if (symbol.RowIndex > -1 &&
                SymbolsToAnimate.Contains(symbol.CurrentSymbolName)
                && symbol.SymbolDictionary[symbol.CurrentSymbolName].activeSelf && EvaluateConditions(symbol) )
                {
                	if ( UseChildAnimator )
                	{
                		AnimateSymbolFromGameObjectChild( symbol );
                	}
                	else
                	{
						animationStrategies[symbol].Animate( symbol.CurrentSymbolName, AnimationName );
                	}
                	
                	// One event is sent for each animated symbol, so three matching symbols
                	// dispatch three PlaySoundEffect events.
                	if ( !string.IsNullOrEmpty (AudioName) )
                	{
                		SoundEventData soundEventData = new SoundEventData();
						soundEventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
						soundEventData.SoundName = AudioName;
						GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.SOUND_EVENT, soundEventData );
                	}
                }
            }
            yield return null;
        }
        
        private bool EvaluateConditions( ASlotSymbolStrategy symbol )
			{
				// Passes only if no condition rejects the symbol, and an empty list always passes.
				// Example: with a single row condition of {0,1}, a symbol in row 2 makes Evaluate
				// return false. Exists then returns true, so the result is false.
				bool result = !AnimateOnLandingConditions.Exists ( 
					                                                  delegate(AAnimateSymbolsInReelConditionStrategy obj) 
					                                                  { 
						                                                  return !obj.Evaluate(symbol);
					                                                  } 
																	);
				return result;
			}
    }
}
