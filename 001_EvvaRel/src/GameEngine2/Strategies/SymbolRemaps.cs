/*
 * Maps a symbol name to the name that is displayed. RemapSymbolName first applies
 * RemapTransformSymbolName, which replaces any of the stage's transform symbol names with the
 * symbol at the model's target index. It then looks the result up in the "SymbolRemaps" dictionary
 * from the writable model, whose keys and values are indices into the slot symbol's SymbolNames. A
 * matching key appends the value's name. Init must run before either method, since it sets
 * SlotSymbol and reads the transform names from stage metadata.
 */
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class SymbolRemaps : ASlotSymbolSubStrategy
    {
        /// <summary>
        /// Names treated as transform symbols, taken from the current stage's metadata in Init.
        /// </summary>
        protected string[] transformSymbolNames;
        protected string transformSymbolComponentName = "TransformSymbolComponent";

        public SymbolRemaps()
        {
        }

        public override void Init(ASlotSymbolStrategy slotSymbolStrategy)
        {
            SlotSymbol = slotSymbolStrategy;
            // Read once here, so later changes to the stage metadata are not seen.
            transformSymbolNames = GE2GameManager.GetInstance().getCurrentStage().MetaData.TransformSymbolName;
        }

        public ASlotSymbolStrategy SlotSymbol
        {
            get;
            set;
        }

        public string TransformSymbolComponentName
        {
            get
            {
                return transformSymbolComponentName;
            }
            set
            {
                transformSymbolComponentName = value;
            }
        }
        
        public void Animate(string symbol, string animation)
        {

        }

        public override System.Collections.IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            yield return null;
        }

        public override System.Collections.IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            yield return null;
        }

        /// <summary>
        /// A transform symbol name becomes SymbolNames at the model's target index; any other name,
        /// or a missing model or index, returns the input.
        /// </summary>
        public virtual string RemapTransformSymbolName(string symbolName) {
            string transformedSymbol = symbolName;

            TransformSymbolModelStrategy tsModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<TransformSymbolModelStrategy>(string.Empty, string.Empty, true);

            if (tsModel != null)
            {

                if(tsModel.processedTransformTargetSymoblIndex != null) {
                    // The same target index applies to each transform symbol name.
                    int targetIndex = tsModel.processedTransformTargetSymoblIndex.Value;

                    foreach( string aSymbolName in transformSymbolNames ) {
                        // A target index of -1 leaves the name unchanged.
                        if (targetIndex != -1 && symbolName == aSymbolName) {
                            return SlotSymbol.SymbolNames[targetIndex];
                        }
                    }
                }
            }

            return transformedSymbol;
        }

        /// <summary>
        /// With SymbolNames ["A","B","C"] and remaps {0:2}, "A" becomes "AC", while "B" stays "B".
        /// </summary>
        public override string RemapSymbolName(string symbolName)
        {
            string symbolText = symbolName;

            // Transform symbols need to be remapped first
            symbolText = RemapTransformSymbolName( symbolText );

            var remaps = GE2GameManager.GetInstance().GameModel.writableModel.GetElement("SymbolRemaps") as System.Collections.Generic.Dictionary<int, int>;
            // Without a remap dictionary in the writable model, only the transform step applies.
            if (remaps == null)
            {
                return symbolText;
            }
            
            foreach (System.Collections.Generic.KeyValuePair<int,int> kv in remaps)
            {
                var slotIndex = kv.Key;
                // Both keys and values must be valid indices into SymbolNames.
                var slotSymbol = SlotSymbol.SymbolNames[slotIndex];
                var outComeIndex = kv.Value;
                var outcomeSymbol = SlotSymbol.SymbolNames[outComeIndex];

                if (slotSymbol == symbolText && outcomeSymbol != null)
                {
                    symbolText = slotSymbol + outcomeSymbol;
                    // The first entry whose key names this symbol wins.
                    break;
                }
            }

            return symbolText;
        }
    }

}
