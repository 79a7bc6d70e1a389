/*
 * Holds a slot game's free-spin state: spins remaining, the size of each free-spin batch, the
 * required wager, a wager sample array and a wager total in parsedWagers. It can be built from
 * JSON, from a ClientFreeSpinState, from a raw dictionary, or from one FreeSpinPackage or
 * FreeSpinPackage2. Later packages are added with applyFreeSpinPackage and spent spins are
 * subtracted with applyFreeSpinDelta. The JSON and ClientFreeSpinState constructors sum every
 * element of the wager array into parsedWagers, while the dictionary constructor sums only the
 * elements at odd indexes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.Network;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
    public sealed class FreeSpinState
    {
        /// <summary>
        /// parsedWagers is summed from sampleCompliantFreeSpinWagers, so that array must not be
        /// null (LINQ Sum throws on null).
        /// </summary>
        [JsonConstructor]
        public FreeSpinState(long amountWonInBatchSoFar, int numRemainingFreeSpins, int[] originalTotalFreeSpins, long requiredWager,
            long[] sampleCompliantFreeSpinWagers, IEnumerable<string> selection = null)
        {
            OriginalTotalFreeSpins = originalTotalFreeSpins;
            NumRemainingFreeSpins = numRemainingFreeSpins;
            RequiredWager = requiredWager;
            // Keeps only the last string: ["a","b"] gives "b", and a null or empty sequence gives
            // null.
            Selection = selection == null ? null : selection.LastOrDefault();
            SampleCompliantFreeSpinWagers = sampleCompliantFreeSpinWagers;
            AmountWonInBatchSoFar = amountWonInBatchSoFar;
            // Sums every element: [2, 50, 3, 100] gives 155.
            parsedWagers = SampleCompliantFreeSpinWagers.Sum();
        }

        /// <summary>
        /// Copies the five free-spin fields; Selection and SymbolConsideredWild stay null.
        /// </summary>
        public FreeSpinState(ClientFreeSpinState clientFreeSpinState)
        {
            OriginalTotalFreeSpins = clientFreeSpinState.OriginalTotalFreeSpins;
            NumRemainingFreeSpins = clientFreeSpinState.NumRemainingFreeSpins;
            RequiredWager = clientFreeSpinState.RequiredWager;
            SampleCompliantFreeSpinWagers = clientFreeSpinState.SampleCompliantFreeSpinWagers;
            AmountWonInBatchSoFar = clientFreeSpinState.AmountWonInBatchSoFar;
            parsedWagers = SampleCompliantFreeSpinWagers.Sum();
        }

        /// <summary>
        /// Starts from no batches and zero spins, then applies the package, so the result holds
        /// exactly that one batch with the package's wager data.
        /// </summary>
        public FreeSpinState(FreeSpinPackage fsp)
        {
            OriginalTotalFreeSpins = new int[]{};
            NumRemainingFreeSpins = 0;
            AmountWonInBatchSoFar = 0;
            applyFreeSpinPackage(fsp);
        }

        /// <summary>
        /// Same as above, but the FreeSpinPackage2's NumRemainingFreeSpins is taken as the batch
        /// size.
        /// </summary>
        public FreeSpinState(FreeSpinPackage2 fsp)
        {
            OriginalTotalFreeSpins = new int[] { };
            NumRemainingFreeSpins = 0;
            AmountWonInBatchSoFar = 0;
            applyFreeSpinPackage(fsp);
        }
        
        public FreeSpinState(IDictionary<string, object> dictionary)
        {
            OriginalTotalFreeSpins = dictionary.GetEnumerable("OriginalTotalFreeSpins").Select(x => JsonParsingExtensions.AsInt(x)).ToArray();
            NumRemainingFreeSpins = dictionary.GetInt("NumRemainingFreeSpins");
            RequiredWager = dictionary.GetInt("RequiredWager");
            // Defaults to an empty array, so when the key is missing the loop below runs zero
            // times and parsedWagers stays 0.
            SampleCompliantFreeSpinWagers = new long[] { };
            if (dictionary.ContainsKey("SampleCompliantFreeSpinWagers"))
            {
                SampleCompliantFreeSpinWagers = dictionary.GetEnumerable("SampleCompliantFreeSpinWagers").Select(x => JsonParsingExtensions.AsLong(x)).ToArray();
            }           
            AmountWonInBatchSoFar = dictionary.GetInt("AmountWonInBatchSoFar");
            // Selection and SymbolConsideredWild stay null when their keys are absent.
            if (dictionary.ContainsKey("Selection"))
            {
                Selection = dictionary.GetString("Selection");
            }
            if (dictionary.ContainsKey("SymbolConsideredWild")) 
            {
                SymbolConsideredWild = dictionary.GetString("SymbolConsideredWild");
            }
            // Reads the array as pairs and sums only the second of each: [2, 50, 3, 100] gives 50
            // + 100 = 150. The array needs an even length, since an odd one makes the last step
            // read one past the end and throw IndexOutOfRangeException.
            parsedWagers = 0;
            for (var i = 0; i < SampleCompliantFreeSpinWagers.Length; i = i + 2)
            {
                parsedWagers = parsedWagers + SampleCompliantFreeSpinWagers[i + 1];
            }
        }

        [JsonProperty]
        public long AmountWonInBatchSoFar { get; private set; }

        [JsonProperty]
        public int NumRemainingFreeSpins { get; private set; }

        [JsonProperty]
        public int[] OriginalTotalFreeSpins { get; private set; }

        [JsonProperty]
        public long RequiredWager { get; private set; }

        [JsonProperty]
        public long[] SampleCompliantFreeSpinWagers { get; private set; }

        [JsonProperty]
        public string Selection { get; private set; }

        [JsonProperty]
        public string SymbolConsideredWild { get; private set; }
        
        /// <summary>
        /// Computed only by the JSON, ClientFreeSpinState and dictionary constructors; no method in
        /// this class changes it afterwards.
        /// </summary>
        [JsonProperty]
        public long parsedWagers
        {
            get; private set;
        }

        /// <summary>
        /// Only negative deltas count: -1 turns 5 remaining spins into 4, while 0 or positive
        /// values change nothing. Spins are therefore added only through applyFreeSpinPackage.
        /// </summary>
        public void applyFreeSpinDelta(int freeSpinDelta)
        {
            if (freeSpinDelta < 0)
            {
                NumRemainingFreeSpins += freeSpinDelta;
            }
        }
        
        /// <summary>
        /// Inserts the new batch size at index 0, so the newest batch comes first: [10] plus a
        /// package of 5 gives [5, 10], and remaining spins rise by 5. RequiredWager and the wager
        /// array are replaced by the package's values, not merged.
        /// </summary>
        public void applyFreeSpinPackage(FreeSpinPackage fsp)
        {
            List<int> originalTotalFreeSpins = new List<int>(OriginalTotalFreeSpins);
            
            originalTotalFreeSpins.Insert(0, fsp.NumFreeSpins); 
            OriginalTotalFreeSpins = originalTotalFreeSpins.ToArray();

            NumRemainingFreeSpins += fsp.NumFreeSpins;
            RequiredWager = fsp.RequiredWager;
            SampleCompliantFreeSpinWagers = fsp.SampleCompliantFreeSpinWagers;
        }

        /// <summary>
        /// Same steps as the FreeSpinPackage overload, using the package's NumRemainingFreeSpins as
        /// the batch size.
        /// </summary>
        public void applyFreeSpinPackage(FreeSpinPackage2 fsp)
        {
            List<int> originalTotalFreeSpins = new List<int>(OriginalTotalFreeSpins);

            originalTotalFreeSpins.Insert(0, fsp.NumRemainingFreeSpins);
            OriginalTotalFreeSpins = originalTotalFreeSpins.ToArray();

            NumRemainingFreeSpins += fsp.NumRemainingFreeSpins;
            RequiredWager = fsp.RequiredWager;
            SampleCompliantFreeSpinWagers = fsp.SampleCompliantFreeSpinWagers;
        }
    }
}
