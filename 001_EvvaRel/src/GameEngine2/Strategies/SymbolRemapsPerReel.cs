/*
 * Extends SymbolRemaps with a fixed name-to-name table and per-reel transform targets. Init reads
 * SymbolsToRemap as source/target pairs into dictionaryOfRemaps and then runs the base Init. The
 * overriding RemapTransformSymbolName, which the inherited RemapSymbolName calls first, returns
 * the configured target when one exists. Otherwise, for a transform symbol, it looks up the target
 * in the model's per-column table for the parent reel, using the number after the underscore in
 * the name.
 */
using System.Diagnostics;
using System.Linq;
using GameEngine2.ModelStrategies;
using System.Collections.Generic;

namespace GameEngine2.Strategies
{
    public class SymbolRemapsPerReel : SymbolRemaps
    {
        /// <summary>
        /// Flat list of pairs: ["A","B","C","D"] maps A to B and C to D.
        /// </summary>
        public List<string> symbolsToRemap;
        /// <summary>
        /// Filled in Init; it is empty until then.
        /// </summary>
        protected Dictionary<string, string> dictionaryOfRemaps = new Dictionary<string, string>();

        public SymbolRemapsPerReel()
        {
        }

        public List<string> SymbolsToRemap
        {
            get
            {
                return symbolsToRemap;
            }
            set
            {
                symbolsToRemap = value;
            }
        }

        public override void Init(ASlotSymbolStrategy slotSymbolStrategy)
        {

            if (symbolsToRemap != null)
            {
                // An odd count logs an error and loads none of the pairs.
                if ((symbolsToRemap.Count % 2) != 0)
                {
                    Trace.TraceError("Missing symbol remap for SymbolsToChange");
                }
                else
                {
                    for (int index = 0; index < symbolsToRemap.Count; index += 2)
                    {
                        // The first pair for a source name wins; later pairs for the same source
                        // are skipped.
                        if (dictionaryOfRemaps.ContainsKey(symbolsToRemap[index]))
                        {
                            continue;
                        }

                        dictionaryOfRemaps.Add(symbolsToRemap[index], symbolsToRemap[index + 1]);
                    }
                }
            }

            // The base Init sets SlotSymbol and transformSymbolNames, which the remap methods
            // below need.
            base.Init(slotSymbolStrategy);
        }

        public override string RemapTransformSymbolName(string symbolName)
        {
            // Only transform symbols and symbols with a configured remap are changed
            if (!transformSymbolNames.Contains(symbolName) && !dictionaryOfRemaps.ContainsKey(symbolName))
            {
                return symbolName;
            }

            // A configured remap takes priority over the per-reel lookup, even for a transform
            // symbol.
            if (dictionaryOfRemaps.ContainsKey(symbolName))
            {
                return dictionaryOfRemaps[symbolName];
            }

            return GetSlotSymbolNameFromOutcome(symbolName);
        }

        /// <summary>
        /// Names that cannot be resolved through the parent reel and model come back unchanged.
        /// </summary>
        protected string GetSlotSymbolNameFromOutcome(string symbolName)
        {
            // A name such as "T_2" splits into "T" and "2"; the number after the first underscore
            // is used below.
            string[] splitSymbolName = symbolName.Split('_');

            // Only symbols whose parent strategy is a reel have a reel index to look up.
            if (SlotSymbol.GetParentStrategy is ASlotReelStrategy)
            {
                TransformSymbolPerReelModelStrategy tsModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<TransformSymbolPerReelModelStrategy>(string.Empty, string.Empty, true);
                if (tsModel != null && tsModel.PerColumnTransform != null)
                {
                    int[][] perReel = tsModel.PerColumnTransform;
                    int reelIndex = (SlotSymbol.GetParentStrategy as ASlotReelStrategy).ReelIndex;
                    if (reelIndex > -1)
                    {
                        // The name needs an underscore followed by an integer, or int.Parse
                        // throws.
                        int symbolNumber = int.Parse(splitSymbolName[1]);   // the transform symbol index represents the row index on this reel
                        int[] reelTransformList = perReel[reelIndex];
                        // With a reel list of length 3, a row number of 5 wraps to index 2.
                        int targetSymbolIndex = reelTransformList[symbolNumber % reelTransformList.Length]; // this is to protect from the possibility that the geo file specifies a bigger row index value that the number of rows defined in MetaData
                        // A target of -1 leaves the name unchanged.
                        if (targetSymbolIndex != -1)
                        {
                            return SlotSymbol.SymbolNames[targetSymbolIndex];
                        }
                    }
                }
            }
            return symbolName;
        }

    }
}
