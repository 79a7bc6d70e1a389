namespace GameEngine2.ModelStrategies {
    /// <summary>
    /// Records the possible per reel multipliers.
    /// Each multiplier applies to the symbol that lands on that reel.
    /// </summary>
    internal class LotusLandPossiblePerReelMultiplier : AModelStrategy {
        public LotusLandPossiblePerReelMultiplier() {
        }

        /// <summary>
        /// Only the first row is read by the multiplier provider, and it must hold exactly five
        /// values, one per reel.
        /// </summary>
        public int[][] PossiblePerReelMultipliers {
            get;
            set;
        }
    }
}
