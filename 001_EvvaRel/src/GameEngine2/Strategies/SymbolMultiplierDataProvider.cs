/*
 * Gives the spin outcome name for a symbol at a grid position by appending the multiplier found
 * for that reel and row in the SymbolMultiplierModelStrategy's processed list. For example, "A"
 * with a multiplier of 3 at its position gives "A3". The name comes back unchanged in each of
 * these cases: a -1 index, no model, no processed list, no matching entry, a null multiplier, or a
 * multiplier of 1 or less.
 */
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    internal class SymbolMultiplierDataProvider : ASlotSymbolSubStrategy, IGetSymbolSpinOutcome
    {
        protected string symbolMultipliersComponentName = "SymbolMultipliersComponent";

        public SymbolMultiplierDataProvider()
        {
        }

        public string SymbolMultipliersComponentName
        {
            get 
            {
                return symbolMultipliersComponentName;
            }
            set
            {
                symbolMultipliersComponentName = value;
            }
        }

        public string GetSymbolSpinOutcome(string symbolName, int reelIndex, int rowIndex)
        {
            int multiplierValue = 1; 

            // Either index being -1 returns the name before any model lookup.
            if (reelIndex == -1 || rowIndex == -1)
            {
                return symbolName;
            }

            // The model is fetched from the game's component model on each call, so it reflects
            // the latest processed outcome.
            SymbolMultiplierModelStrategy symbolMultiplierModelStgy = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SymbolMultiplierModelStrategy>(string.Empty, string.Empty, true);            

            if( symbolMultiplierModelStgy != null && symbolMultiplierModelStgy.processedMultipliers != null) {
                System.Collections.Generic.List<SingleMultiplierModelStrategy> multipliers = symbolMultiplierModelStgy.processedMultipliers;

                foreach( SingleMultiplierModelStrategy singleMultiplierStrategy in multipliers) {
                    if (reelIndex == singleMultiplierStrategy.ReelIndex && rowIndex == singleMultiplierStrategy.RowIndex) {
                        if(singleMultiplierStrategy.Multiplier != null)
                            multiplierValue = (int)singleMultiplierStrategy.Multiplier;

                        // Stops at the first entry for this position; later entries for the same
                        // reel and row are ignored.
                        break;
                    }
                }
            }


            // Values of 1 or less, including zero and negatives, leave the name as it is.
            if (multiplierValue > 1)
            {
                return (symbolName + multiplierValue.ToString()); 
            }
            else 
            {   
                return symbolName;     
            }
        }
    }
}
