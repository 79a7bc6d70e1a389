/*
 * Runs a single reel. It holds the reel's symbol strategies in one list laid out as padding
 * before, outcome rows, then padding after. Spinning and outcome display are handed to
 * ReelSpinStrategy, and then the reel sub strategies run. Init must come first. It sets the
 * counts, initializes the symbols and the spin strategy, works out the center position, takes a
 * snapshot of the symbol order, initializes the sub strategies and displays the first outcome.
 * StartSpin and StopSpin each wait for the spin strategy's coroutine and then for each sub
 * strategy not on the ignore list, in order. StopSpin then reports through its callback, and Reset
 * restores the snapshot order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GameEngine2.Strategies
{
    public class SlotReelStrategy : ASlotReelStrategy
    {
        protected StopSpinCompleteCallback stopSpinCompleteCallback;

        /// <summary>
        /// Snapshot of the symbol order taken at the end of Init. Reset rebuilds the live list from
        /// it.
        /// </summary>
        protected List<ASlotSymbolStrategy> InitialSlotSymbolStrategies;

        /// <summary>
        /// Live symbol list, with padding symbols before the outcome rows. Outcome-relative lookups
        /// add BeforeOutcomeSymbolsCount to their index.
        /// </summary>
        protected List<ASlotSymbolStrategy> slotSymbolStrategies;

        protected AReelSpinStrategy reelSpinStrategy;

		protected int reelIndex;

        protected int stopSpinReelOrderIndex;

        protected int outcomeSymbolsCount;

        protected int beforeOutcomeSymbolsCount;

        protected int afterOutcomeSymbolsCount;

        /// <summary>
        /// One symbol index per outcome row. StartSpin sets it to null, and StopSpin or
        /// DisplayOutcome fill it again.
        /// </summary>
        protected int[] reelBySymbolIndex;

        protected Vector3 centerPosition;
		
		protected bool reelStopSoundTriggered;

        protected List<ASlotReelSubStrategy> slotReelSubstrategies = new List<ASlotReelSubStrategy>();

        /// <summary>
        /// Compared against each reel sub strategy's name. A match skips that sub strategy in
        /// StartSpin and StopSpin.
        /// </summary>
        private List<string> ignoredSubStrategyNames = new List<string>();

        public override void Init(int reelIndex, int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter, List<int> reelStrip)
        {
			this.ReelIndex = reelIndex;
			this.OutcomeSymbolsCount = reelBySymbolIndex.Length;
            // The configured padding constants are used unless UsePaddingConstants is false. In
            // that case the lengths of the padding arrays passed in decide the counts.
            this.BeforeOutcomeSymbolsCount = ReelSpinConfiguration.SpinResultPaddingBeforeCount;
            this.AfterOutcomeSymbolsCount = ReelSpinConfiguration.SpinResultPaddingAfterCount;
            if (!ReelSpinConfiguration.UsePaddingConstants)
            {
                this.BeforeOutcomeSymbolsCount = reelPaddingBefore.Length;
                this.AfterOutcomeSymbolsCount = reelPaddingAfter.Length;
            }
            this.ReelBySymbolIndex = reelBySymbolIndex;

            int SlotSymbols = 0;
            // The loop runs before + outcome + after times but initializes only symbols that
            // exist. Example: 1 + 3 + 1 = 5 passes over four symbols initializes indices 0 to 3.
            for (int i = 0; i < this.BeforeOutcomeSymbolsCount + reelBySymbolIndex.Length + this.AfterOutcomeSymbolsCount; i++)
            {
                if(this.SlotSymbolStrategies.Count > SlotSymbols)
                {
                    ASlotSymbolStrategy slotSymbolStrategy = this.SlotSymbolStrategies[SlotSymbols];
                    slotSymbolStrategy.Init(this);
                }
                SlotSymbols++;
            }
            // The spin strategy is given this reel and the reel strip after the symbols have been
            // initialized.
            ReelSpinStrategy.Init(this, reelStrip);
            // The first outcome-row symbol is the starting point for the reel's center.
            ASlotSymbolStrategy firstSlotSymbol = this.SlotSymbolStrategies[this.BeforeOutcomeSymbolsCount];
            GameObject go = firstSlotSymbol.SlotSymbolObject;
            this.centerPosition = go.transform.position;
            // Moves the center down from the first outcome row to the middle of the outcome block.
            // With a delta of 2 and 3 rows, y drops 2*3/2 - 2/2 = 2, which is one row down. With 4
            // rows it drops 3, which is one and a half rows.
            this.centerPosition.y -= ReelSpinStrategy.SymbolPositionDelta * OutcomeSymbolsCount / 2 - ReelSpinStrategy.SymbolPositionDelta / 2;

            // Copies the current order so Reset can later restore it.
            InitialSlotSymbolStrategies = new List<ASlotSymbolStrategy>();
            foreach(ASlotSymbolStrategy slotSymbolStrategy in this.slotSymbolStrategies)
            {
                InitialSlotSymbolStrategies.Add(slotSymbolStrategy);
            }

            foreach (ASlotReelSubStrategy subStrategy in slotReelSubstrategies)
            {
                subStrategy.Init(this);
            }
			
			// Shows the initial result through the spin strategy. This also stores
			// reelBySymbolIndex again.
			this.DisplayOutcome(reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter);
        }

        /// <summary>
        /// Values are read by position as before, outcome, after. Example: ["1","4"] sets before to
        /// 1 and outcome to 4 and leaves after unchanged. int.Parse throws on text that is not a
        /// number.
        /// </summary>
        public void UpdateOutcomesSymbolsCount(string[] outcomesCounts)
        {
            // Update the outcome symbols counts - need both before and after
            if (outcomesCounts.Length == 0)
            {
                System.Diagnostics.Trace.TraceError("SlotReelStrategy.UpdateOutcomesSymbolsCount: No parameters given");
                return;
            }

			// always do before
            this.BeforeOutcomeSymbolsCount = int.Parse(outcomesCounts[0]);

            if (outcomesCounts.Length > 1)
            {
                this.OutcomeSymbolsCount = int.Parse(outcomesCounts[1]);
				if (outcomesCounts.Length > 2)
				{
		            this.AfterOutcomeSymbolsCount = int.Parse(outcomesCounts[2]);
				}
            }
        }
        #region IInitialize Modifiers
        /// <summary>
        /// Gets or sets the slot symbol strategies.
        /// </summary>
        /// <value>The slot symbol strategies.</value>
        public override List<ASlotSymbolStrategy> SlotSymbolStrategies
        {
            get { return slotSymbolStrategies; }
            set { slotSymbolStrategies = value; }
        }

        public override List<ASlotReelSubStrategy> SlotReelSubStrategies
        {
            get { return slotReelSubstrategies; }
            set { slotReelSubstrategies = value; }
        }

        public List<string> IgnoredSubStrategyNames
        {
            get{return ignoredSubStrategyNames;}
            set{ignoredSubStrategyNames = value;}
        }

        public override AReelSpinStrategy ReelSpinStrategy
        {
            get { return reelSpinStrategy; }
            set { reelSpinStrategy = value; }
        }

		public override int ReelIndex
		{
			get { return reelIndex; }
			set { reelIndex = value; }		
		}

        public override int StopSpinReelOrderIndex
        {
            get { return stopSpinReelOrderIndex; }
            set { stopSpinReelOrderIndex = value; }
        }

        public override int OutcomeSymbolsCount
        {
            get { return outcomeSymbolsCount; }
            set { outcomeSymbolsCount = value; }
        }

        public override int BeforeOutcomeSymbolsCount
        {
            get { return beforeOutcomeSymbolsCount; }
            set { beforeOutcomeSymbolsCount = value; }
        }

        public override int AfterOutcomeSymbolsCount
        {
            get { return afterOutcomeSymbolsCount; }
            set { afterOutcomeSymbolsCount = value; }
        }

        public override int[] ReelBySymbolIndex
        {
            get { return reelBySymbolIndex; }
            set { reelBySymbolIndex = value; }
        }

        public override Vector3 CenterPosition
        {
            get { return centerPosition; }
            set { centerPosition = value; }
        }
		
		public override bool ReelStopSoundTriggered
		{
			get { return reelStopSoundTriggered; }
			set { reelStopSoundTriggered = value; }
		}

        #endregion

        #region ISlotReel Methods
        public override void DisplayOutcome(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter)
        {
            this.ReelBySymbolIndex = reelBySymbolIndex;
            ReelSpinStrategy.DisplayOutcome(reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter);            
        }

        /// <summary>
        /// Names fill the outcome rows in order, starting after the padding. Names past the end of
        /// the list are skipped. ReelBySymbolIndex is not changed.
        /// </summary>
        public override void DisplaySymbols(string[] symbolsNames)
        {
			for (int i = 0; i < symbolsNames.Length; i++)
			{
				if ((i + BeforeOutcomeSymbolsCount) < SlotSymbolStrategies.Count)
				{
        	        ASlotSymbolStrategy slotSymbolStrategy = SlotSymbolStrategies[i + BeforeOutcomeSymbolsCount];
            	    slotSymbolStrategy.DisplaySymbol(symbolsNames[i]);
				}
			}
		}	
		
		public override List<ASlotSymbolStrategy> VisibleSymbols()
		{		
			List<ASlotSymbolStrategy> visibleSymbols = new List<ASlotSymbolStrategy>();
			
			// Covers exactly the outcome rows; GetSlotSymbol adds the padding count to these
			// indices, so index 0 is the first outcome row.
			for (int i = 0; i < OutcomeSymbolsCount; i++)
	        {
	            // GetSlotSymbol returns null past the end of the list, so the result can contain
	            // null entries.
	            ASlotSymbolStrategy slotSymbolStrategy = GetSlotSymbol(i);
	            visibleSymbols.Add(slotSymbolStrategy);
	        }
			return visibleSymbols;
		}

        public override void Reset()
        {
            // Saves each slot's current local position by list index before the list is rebuilt.
            List<Vector3> InitialPositions = new List<Vector3>();
            foreach(ASlotSymbolStrategy slotSymbolStrategy in this.SlotSymbolStrategies)
            {
                InitialPositions.Add(slotSymbolStrategy.SlotSymbolObject.transform.localPosition);
            }
            this.SlotSymbolStrategies.Clear();
            int index = 0;
            foreach(ASlotSymbolStrategy slotSymbolStrategy in this.InitialSlotSymbolStrategies)
            {
                // Each symbol from the snapshot goes back to its original index and takes the
                // position of whichever symbol last held that slot, so slot positions stay fixed.
                // This needs the snapshot to be no longer than the live list.
                slotSymbolStrategy.SlotSymbolObject.transform.localPosition = InitialPositions[index];
                this.SlotSymbolStrategies.Add(slotSymbolStrategy);
                index++;
            }
        }
        #endregion

        #region IEnumerator Methods

        public override IEnumerator StartSpin()
        {
            // The old result is dropped until StopSpin supplies the new one.
            ReelBySymbolIndex = null;
			// Cleared at every start, so a triggered highlight reacts only to a stop sound from
			// the current spin.
			ReelStopSoundTriggered = false;
            
            // The spin strategy runs to completion before any sub strategy starts.
            yield return StartCoroutine(ReelSpinStrategy.StartSpin());

            foreach (ASlotReelSubStrategy subStrategy in slotReelSubstrategies)
            {
                // Sub strategies run one after another, and each is awaited before the next.
                if (ignoredSubStrategyNames.Contains(subStrategy.name))
                {
                    continue;
                }

                yield return StartCoroutine(subStrategy.OnReelStart());
            }
        }

        public override IEnumerator StopSpin(int[] reelBySymbolIndex, int[] reelPaddingBefore, int[] reelPaddingAfter, StopSpinCompleteCallback stopSpinCompleteCallback)
        {
            ReelBySymbolIndex = reelBySymbolIndex;
            // Kept in a field and called only after the spin strategy and the sub strategies have
            // finished.
            this.stopSpinCompleteCallback = stopSpinCompleteCallback;
            yield return StartCoroutine(ReelSpinStrategy.StopSpin(reelBySymbolIndex, reelPaddingBefore, reelPaddingAfter));

            foreach (ASlotReelSubStrategy subStrategy in slotReelSubstrategies)
            {
                if (ignoredSubStrategyNames.Contains(subStrategy.name))
                {
                    continue;
                }

                yield return StartCoroutine(subStrategy.OnReelStop());
            }

            // Reports this reel as stopped. A null callback would throw a NullReferenceException
            // here.
            stopSpinCompleteCallback(this);
            yield return null;
        }

        #endregion

        public override ASlotSymbolStrategy GetSlotSymbol(int index)
        {
            // The index is relative to the outcome rows. With before-padding 1, index 0 maps to
            // list entry 1 and index -1 maps to padding entry 0. Anything out of range returns
            // null.
            index += BeforeOutcomeSymbolsCount;
            if (index >= 0 && slotSymbolStrategies.Count > index)
            {
                return slotSymbolStrategies[index];
            }
            return null;
        }
		
		public override bool Contains(string symbolName)
		{
			int outcomeIndex = 0;
			for (int i = BeforeOutcomeSymbolsCount; i < BeforeOutcomeSymbolsCount + OutcomeSymbolsCount; i++)
			{
				// Names come from GetSymbolName on the stored result, not from CurrentSymbolName,
				// so the answer reflects the outcome rather than what is currently displayed.
				int outcomeValue = ReelBySymbolIndex[outcomeIndex];
				ASlotSymbolStrategy slotSymbolStrategy = SlotSymbolStrategies[i];
				string symbol = slotSymbolStrategy.GetSymbolName(outcomeValue);
				if (symbol == symbolName)
				{
					return true;
				}
				outcomeIndex++;
			}
			return false;
		}

		/// <summary>
		/// Same walk as Contains, but it counts every matching outcome row instead of stopping at
		/// the first.
		/// </summary>
		public override int SymbolCount(string symbolName)
		{
			int count = 0;
			
			int outcomeIndex = 0;
			for (int i = BeforeOutcomeSymbolsCount; i < BeforeOutcomeSymbolsCount + OutcomeSymbolsCount; i++)
			{
				int outcomeValue = ReelBySymbolIndex[outcomeIndex];
				ASlotSymbolStrategy slotSymbolStrategy = SlotSymbolStrategies[i];
				string symbol = slotSymbolStrategy.GetSymbolName(outcomeValue);
				if (symbol == symbolName)
				{
					count++;
				}
				outcomeIndex++;
			}
			return count;
		}
		
		public override bool IsReelStopped()
		{
			return this.ReelSpinStrategy.isReelStopped;
		}
		
		public override void PositionForIntro()
		{
			this.ReelSpinStrategy.PositionForIntro();
		}
		
		public override IEnumerator PlayIntro()
		{
			yield return StartCoroutine(this.ReelSpinStrategy.PlayIntro());
		}
		
		/// <summary>
		/// parameters[0] is the duration in seconds and defaults to 0. It is parsed with the
		/// invariant culture, so "0.5" reads the same in every locale.
		/// </summary>
		public override IEnumerator Fade(string[] parameters)
        {
			float duration = 0.0f;

			if (parameters.Length > 0)
			{
				duration = float.Parse(parameters[0], CultureInfo.InvariantCulture);
			}

			foreach (ASlotSymbolStrategy slotSymbol in this.slotSymbolStrategies)
			{
                // Every symbol's fade is started at the same time and none is awaited. The whole
                // parameters array is passed to each symbol.
                this.StartCoroutine(slotSymbol.Fade(parameters));
			}
		
            // The reel reports the fade as done after the duration, whether or not the symbol
            // fades have finished.
            yield return new WaitForSeconds(duration);
		}

        public void SetIgnoredSubStrategies(string[] parameters)
        {
            // A new list replaces the old one, so code holding the old list keeps the old names. A
            // null array throws in the foreach after the reset.
            IgnoredSubStrategyNames = new List<string>();

            foreach (string subStrategyName in parameters)
            {
                IgnoredSubStrategyNames.Add(subStrategyName);
            }
        }

        public void ClearIgnoredSubStrategies()
        {
            IgnoredSubStrategyNames = new List<string>();
        }
    }
}
