/*
 * Holds the outcome of one slot spin, filled either from a SpinResultBuilder or from a parsed JSON
 * dictionary through FromJson and FromDictionary. Both paths set PLW to a non-null array, size
 * Suits to one slot per PLW triple, pass the first reel spin event to every bonus component, push
 * progressive entries to the shared ProgressiveController and sum TotalPayout from each triple's
 * middle value. Only FromDictionary fills Suits. Parsing feeds only the components already in
 * BonusComponents.
 */
namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
    using System;
    using System.Linq;
    using DorveRo.Network;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
    using DorveRo.Network.DtoExtensions;
    using DorveRo.Network.Models;
    using DorveRo.Network.Models.Challenges;

    public class SpinResult : IJsonParser, ISpinResult
    {
        /// <summary>
        /// A public field rather than a property. The builder constructor maps a null flag to true,
        /// and FromDictionary resets it to true before reading SpinsEnd. An instance from the
        /// parameterless or dictionary constructor that is never parsed keeps the default false.
        /// </summary>
        public bool SpinsToWinEnd;

        /// <summary>
        /// Keeps the builder's arrays by reference and stores bonusComponents as given. Each
        /// component is filled from the builder's first ReelSpinEvents entry, and any later entries
        /// are ignored.
        /// </summary>
        public SpinResult(SpinResultBuilder spinResultBuilder, List<ISlotsModelComponent> bonusComponents)
        {
            this.BonusComponents = bonusComponents;

            this.Common = spinResultBuilder.Common;
            this.ReelIndices = spinResultBuilder.ReelIndices;
            this.SpinResultPaddingBefore = spinResultBuilder.SpinResultPaddingBefore;
            this.SpinResultPaddingAfter = spinResultBuilder.SpinResultPaddingAfter;
            this.ReelsBySymbolIndex = spinResultBuilder.ReelsBySymbolIndex;
            this.PLW = spinResultBuilder.PLW;
            this.SpinsToWinEnd = spinResultBuilder.SpinsToWinEnd ?? true;

            if (this.PLW == null)
            {
                this.PLW = new long[] { };
            }

            // PLW is read as flat triples, so the win count is its length divided by three,
            // truncated; for example, 7 entries give 2 Suits slots, which stay null on this path.
            var wins = this.PLW.Length / 3;
            this.Suits = new string[wins];

            if (spinResultBuilder.ReelSpinEvents != null && spinResultBuilder.ReelSpinEvents.Count > 0)
            {
                foreach (var slotsModelComponent in this.BonusComponents)
                {
                    slotsModelComponent.FromDictionary(spinResultBuilder.ReelSpinEvents[0]);
                }
            }

            // Progressive entries are boxed into an object array, the same shape FromDictionary
            // passes. With no progressives the controller is still called, with an empty array.
            MetaControllers.GetInstance().ProgressiveController.setSpinResult((spinResultBuilder.Progressive == null) ? new object[0] : spinResultBuilder.Progressive.Select(entry => (object)entry).ToArray());

            this.TotalPayout = 0L;
            if (this.PLW != null)
            {
                // Adds the middle value of each triple; for PLW {1, 500, 2, 3, 250, 4},
                // TotalPayout is 750.
                for (int wai = 0; wai < this.PLW.Length; wai += 3)
                {
                    this.TotalPayout += this.PLW[wai + 1];
                }
            }
         }

        /// <summary>
        /// Spin data stays unset until FromJson or FromDictionary runs. The component list starts
        /// empty, so reel spin events reach no component unless some are added to BonusComponents
        /// first.
        /// </summary>
        public SpinResult()
        {
            this.BonusComponents = new List<ISlotsModelComponent>();
        }

        public SpinResult(IDictionary<string, object> dictionary)
        {		
            this.BonusComponents = new List<ISlotsModelComponent>();
        }

        [JsonProperty]
        public Common Common { get; protected set; }

        public long TotalPayout { get; protected set; }

        /// <summary>
        /// Gets the ReelIndices
        /// </summary>
        public int[] ReelIndices { get; protected set; }

        /// <summary>
        /// Gets the SpinResultPaddingBefore
        /// </summary>
        public int[][] SpinResultPaddingBefore { get; protected set; }

        /// <summary>
        /// Gets the SpinResultPaddingAfter
        /// </summary>
        public int[][] SpinResultPaddingAfter { get; protected set; }

        /// <summary>
        /// Gets the ReelsBySymbolIndex
        /// </summary>
        public int[][] ReelsBySymbolIndex { get; protected set; }

        /// <summary>
        /// Gets the PLW
        /// </summary>
        public long[] PLW { get; protected set; }

        /// <summary>
        /// Gets the Suits
        /// </summary>
        public string[] Suits { get; protected set; }		

        /// <summary>
        /// Virtual so subclasses can return false; the base always returns true.
        /// </summary>
        public virtual bool ShouldTriggerCommonEvents
        {
            get
            {
                return true;
            }
        }		

        public IList<ISlotsModelComponent> BonusComponents { get; protected set; }

        /// <summary>
        /// Gets the JourneySummary
        /// </summary>
        public JourneySummary JourneySummary { get; private set; }

        /// <summary>
        /// The getComponent
        /// </summary>
        /// <typeparam name="T">Type must implement</typeparam>
        /// <returns>The <see cref="T"/></returns>
        public T getComponent<T>() where T : ISlotsModelComponent
        {
            // Returns the first component of type T in list order, or default(T) (null for
            // reference types) when none matches.
            foreach (var comp in this.BonusComponents)
            {
                if (comp is T)
                {
                    return (T)comp;
                }
            }
            return default(T);
        }

        /// <summary>
        /// The FromJson
        /// </summary>
        /// <param name="parsedJson">The parsedJson<see cref="object"/></param>
        public void FromJson(object parsedJson)
        {
            // The cast throws InvalidCastException unless the parsed object is a
            // Dictionary<string, object>.
            this.FromDictionary((Dictionary<string, object>)parsedJson);
        }

        /// <summary>
        /// The FromDictionary
        /// </summary>
        /// <param name="dictionary">The dictionary<see cref="IDictionary{string, object}"/></param>
        public virtual void FromDictionary(IDictionary<string, object> dictionary)
        {
            // Common, ReelIndex and ReelsBySymbolIndex are read without a key check. The padding
            // arrays below keep their previous values when their keys are absent.
            this.Common = new Common().UpdateFromDictionary(dictionary.GetObjectDictionary("Common"));
            this.ReelIndices = dictionary.GetEnumerable("ReelIndex").Select(x => x.AsInt()).ToArray();
            this.ReelsBySymbolIndex = dictionary.GetEnumerable("ReelsBySymbolIndex").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();

            if (dictionary.ContainsKey("SpinResultPaddingBefore"))
            {
                this.SpinResultPaddingBefore = dictionary.GetEnumerable("SpinResultPaddingBefore").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();
            }

            if (dictionary.ContainsKey("SpinResultPaddingAfter"))
            {
                this.SpinResultPaddingAfter = dictionary.GetEnumerable("SpinResultPaddingAfter").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();
            }

            // PLW takes precedence. PLWA is read only when PLW is absent, and its entries' PLW
            // arrays are joined in order; for example, [{PLW:[1,100,2]},{PLW:[3,50,4]}] becomes
            // [1,100,2,3,50,4], which gives a payout of 150. With neither key, the previous PLW is
            // kept.
            if (dictionary.ContainsKey("PLW"))
            {
                this.PLW = dictionary.GetEnumerable("PLW").Select(x => x.AsLong()).ToArray();
            }
            else if (dictionary.ContainsKey("PLWA"))
            {
                var plwa = dictionary.GetEnumerable("PLWA").ToArray();
                List<long> plws = new List<long>();
                for (int i = 0; i < plwa.Length; i++)
                {
                    var entry = plwa[i].AsObjectDictionary();
                    var plw = entry.GetEnumerable("PLW").Select(x => x.AsLong()).ToArray();
                    for (int pi = 0; pi < plw.Length; pi++)
                        plws.Add(plw[pi]);
                }
                this.PLW = plws.ToArray();
            }

            if (this.PLW == null)
            {
                this.PLW = new long[] { };
            }

            var wins = this.PLW.Length / 3;
            this.Suits = new string[wins];

            // PaylineWins entry i fills Suits[i], which pairs it with the i-th PLW triple. Only
            // the first Suit of the entry's first symbol is taken, and an entry lacking S, symbols
            // or Suit leaves its slot null.
            if (dictionary.ContainsKey("PaylineWins"))
            {
                var wai = dictionary.GetEnumerable("PaylineWins").Select(x => x.AsObjectDictionary()).ToArray();

                for (int i = 0; i < wai.Length; i++)
                {
                    if (wai[i].ContainsKey("S"))
                    {
                        var symbols = wai[i].GetEnumerable("S").ToArray();
                        if (symbols.Length > 0)
                        {
                            var symbol = symbols[0].AsObjectDictionary();
                            if (symbol.ContainsKey("Suit"))
                            {
                                var suits = symbol.GetEnumerable("Suit").ToArray();
                                if (suits.Length > 0)
                                {
                                    this.Suits[i] = suits[0].AsString();
                                }
                            }
                        }
                    }
                }
            }

            // Reset first, so a parse without SpinsEnd yields true rather than a value left over
            // from an earlier parse.
            this.SpinsToWinEnd = true;
            if (dictionary.ContainsKey("SpinsEnd"))
            {
                this.SpinsToWinEnd = dictionary.GetBool("SpinsEnd");
            }

            // Every bonus component parses the same first event. A missing or empty list leaves
            // the components untouched.
            if (dictionary.ContainsKey("ReelSpinEvents"))
            {
                var reelSpinEvents = dictionary.GetEnumerable("ReelSpinEvents").ToArray();
                // get the ReelSpinEvents and pass them to the slotsModelComponent        
                if (reelSpinEvents.Length > 0)
                {
                    var reelSpinEvent = reelSpinEvents[0].AsObjectDictionary();
                    foreach (var slotsModelComponent in BonusComponents)
                    {
                        slotsModelComponent.FromDictionary(reelSpinEvent);
                    }
                }
            }

            // The controller is called on every parse, with an empty array when Progressive is
            // absent.
            if (dictionary.ContainsKey("Progressive"))
            {
                var progressive = dictionary.GetEnumerable("Progressive").ToArray();
                MetaControllers.GetInstance().ProgressiveController.setSpinResult(progressive);
            }
            else
            {
                MetaControllers.GetInstance().ProgressiveController.setSpinResult(new object[0]);
            }

            // Reset so that reparsing the same instance doesn't add to the previous payout.
            TotalPayout = 0;
            for (int i = 0; i < this.PLW.Length; i += 3)
            {
                this.TotalPayout += this.PLW[i + 1];
            }
        }
    }
}
