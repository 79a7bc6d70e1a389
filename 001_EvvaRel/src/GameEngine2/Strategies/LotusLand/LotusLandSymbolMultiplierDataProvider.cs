namespace GameEngine2.Strategies.LotusLand {
    using GameEngine2;
    using static GameEngine2.GameEvents;
    using GameEngine2.ModelStrategies;
    using UnityEngine;

    /// <summary>
    /// Returns the correct symbol name given the slot symbol's current symbol name.
    /// </summary>
    internal class LotusLandSymbolMultiplierDataProvider : ASlotSymbolSubStrategy, IGetSymbolSpinOutcome {
        public LotusLandSymbolMultiplierDataProvider() {
        }

        /// <summary>
        /// Gets the symbol name used to display an image for the symbol.
        /// Appends the reel's multiplier to the symbol name when it is greater than 1.
        /// </summary>
        /// <returns>The symbol name, with the multiplier appended if any.</returns>
        /// <param name="symbolName">Name of the symbol from the spin.</param>
        /// <param name="reelIndex">Reel index used by the model strategies.</param>
        /// <param name="rowIndex">Row index used by the model strategies.</param>
        public string GetSymbolSpinOutcome(string symbolName, int reelIndex, int rowIndex) {
            int symbolMultiplier = 1;
            // Symbols without a reel or row position keep their plain name.
            if (reelIndex == -1 || rowIndex == -1) {
                return symbolName;
            }

            LotusLandPossiblePerReelMultiplier multiplierOutcome = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<LotusLandPossiblePerReelMultiplier>(string.Empty, string.Empty, true);
            if (multiplierOutcome != null &&
                multiplierOutcome.PossiblePerReelMultipliers.Length > 0 &&
                multiplierOutcome.PossiblePerReelMultipliers[0].Length == 5) {
                int[] multipliers = multiplierOutcome.PossiblePerReelMultipliers[0];
                symbolMultiplier = multipliers[reelIndex];
            }

            // A multiplier above 1 is appended to the name, so "A" on a reel with multiplier 3
            // becomes "A3"; a multiplier of 1 or less leaves the name unchanged.
            if (symbolMultiplier > 1) {
                return symbolName + symbolMultiplier;
            }
            return symbolName;
        }
    }
}
