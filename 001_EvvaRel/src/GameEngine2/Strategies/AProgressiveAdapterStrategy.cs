using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies {
	
	/*
	 * This is an integration layer that provides the API for SLOT product reel spin landing to move
	 * progressive machine code into the SLOT ecosystem.
	 * 
	 * It has a subset of common interfaces that the adapter strategies will need to use.
	 * 
	 * View this file as the primary entrypoint for porting any future progressive library/strategy into the SLOT 
	 * machine ecosystem.
	 */	
	public abstract class AProgressiveAdapterStrategy : AViewStrategy 
    {

		/// <summary>
		/// Spin data the reel controller uses to decide where progressive symbols may land; the
		/// virtual properties below keep no state of their own unless an override adds it.
		/// </summary>
		public virtual ReelSpinConfiguration ReelSpinConfigurationData { get; set; }
        /// <summary>
        /// Sound names are abstract, so every progressive strategy must say which clips to play for
        /// collect, rollup and hiding the celebration.
        /// </summary>
        public abstract string SFXCollectButton { get; set; }
        public abstract string SFXRollup { get; set; }
        public abstract string SFXHideWinCelebration { get; set; }
        public virtual string ProgressiveSymbolLayerName { get; set; }
        public virtual float ProgressiveSymbolZDepth { get; set; }
        /// <summary>
        /// Chance of a progressive symbol on a reel spin; the scale is up to the implementing
        /// strategy.
        /// </summary>
        public virtual int ReelSpinProgressiveSymbolOdds { get; set; }
        public virtual ASpinButtonStrategy SpinButtonStrategy { get; set; }
        public virtual List<ASpinButtonState> ProgressiveSpinButtonStates { get; set; }
        /// <summary>
        /// Spin button states are split by mode, so one button can switch between progressive and
        /// normal behaviour by key.
        /// </summary>
        public virtual Dictionary<string, ASpinButtonState> ProgressiveSpinButtonStatesDictionary { get; set; }
        public virtual Dictionary<string, ASpinButtonState> NonProgressiveSpinButtonStatesDictionary { get; set; }
        public virtual UnityEngine.GameObject BetUpButtonObject { get; set; }
        /// <summary>
        /// Parent object that progressive win celebrations are placed under.
        /// </summary>
        public virtual UnityEngine.GameObject WinCelebrationRoot { get; set; }

        /*
		 * Initialize the progressive strategy library.
		 * This will receive a config object with all data associated with Progressive symbol availability on a reel spin.
		 */
        public abstract IEnumerator Init();

        /*
		 * Load all game-specific win celebration layers via AssetBundle into the runtime.
		 */
        public abstract IEnumerator LoadAssets();

        /*
		 * Sits paused until LoadAssets awaits execution.
		 */
        public abstract IEnumerator WaitAssetsLoad();

        /*
         * Move top row controls onto display.
         */
        public abstract IEnumerator ShowUIControls();

        /*
		 * A progressive game could use this to preload prefabs or run offscreen configuration strategies.
		 * 
		 * It also could act to preload any reel spin strategies that may want to be applied to symbols shown during this spin.
		 * Spin strategies can present their own networking/buttonstate gates, so on particular spins, we may want the reel controller
		 * to avoid applying auto-start and normal spin control flows to the user.
		 * 
		 * We also may want to handle resetting stopped reels/controller if we are rolling up a progressive symbol. That logic might want to be 
		 * embedded at the strategy level to avoid refactoring things to work in a generic sense in the reel controller logic.
		 */
        public abstract IEnumerator ShowContainer();

        /*
		 * Send notification to the progressive library that it will be incoming on the scene momentarily to reveal data.
		 */
        public abstract IEnumerator HideContainer();

        /*
		 * Reel controller will look for Progressive Symbols in the reel spin response and will create a reel spin symbol to 
		 * animate progressive reel-content for the user.
		 */
        public abstract IEnumerator coCreateSymbol(UnityEngine.GameObject slotSymbolObject, System.Action<UnityEngine.GameObject> callback = null);

        /*
		 * In the reel spin response from network, the reel controller will query this value to see if it is
		 * performing a spin where progressive symbols are actually in play.
		 * 
		 * Query a configuration object to see if current engine state has a progressive mode active.
		*/
        public abstract bool GetProgressiveActiveOnGame();

        // Returns true if the current progressive pot was won on this spin
        public abstract bool ProgressiveIsQualified();

        /*
         * Reel controller will ask us if the symbol should be presented on particular target reel.
         */
        public abstract bool ShouldShowSymbolAtIndex(int reelIndex, int rowIndex);

        /**
         *  Provide a symbol effect to show above or below this target symbol. 
         *  Symbol is passed since it is a preloaded or created reel symbol.
         */
        public abstract void ShowSymbolEffect(GameObject progressiveSymbolObject, int reelIndex);

        /**
         *  Provide a mechanism to handle progressive internals on spin button courses.
         */
        public abstract IEnumerator SetSpinStarted();

        /**
         *  Provide a mechanism to handle progressive internals on spin button courses.
         */
        public abstract IEnumerator ProcessSpinEnd();

        /**
         *  Handle any triggering of other animations/routines that might be delayed by some asynchronous operation.
         *  i.e. Only get this callback from a progressive strategy that requires preloaded data or preevaluated library calculations
         */
        public abstract IEnumerator WaitForProgressiveComplete();

        /// <summary>
        /// Plays the celebration for a won pot; this is expected only after ProgressiveWonOnSpin or
        /// ProgressiveIsQualified returns true.
        /// </summary>
        public abstract IEnumerator ShowProgressiveWinCelebration();

        /// <summary>
        /// Per-spin win check, separate from ProgressiveIsQualified, so an implementation can keep
        /// the two answers apart.
        /// </summary>
        public abstract bool ProgressiveWonOnSpin();

        /// <summary>
        /// Applies symbol effects to every progressive symbol at once, unlike ShowSymbolEffect,
        /// which handles one symbol on one reel.
        /// </summary>
        public abstract void ShowAllSymbolEffects();

        /// <summary>
        /// Runs as a coroutine, so the reset may wait on animations or requests before it
        /// completes.
        /// </summary>
        public abstract IEnumerator ResetAutoSpins();
    }
}
