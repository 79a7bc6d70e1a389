/*
 * Holds the state of a pick bonus round, built once from a PickMiniGameEntryDTO or refreshed later
 * from a loosely typed dictionary through Update. Both paths fill the same members: the Future and
 * Past arrays of PickEntry, the SuperCollects and PostJailReveals jagged int arrays, and
 * MoneyLeft. PickEntry turns each raw entry's CH and CO arrays into a chip count and collect, bust
 * or super-collect flags, reading only the first element of each array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.PG_13_003;

namespace EvvaRel.Games.Melribex
{
    public sealed class PickBonusState : BonusState
    {
        public PickBonusState(PickMiniGameEntryDTO pickMiniGameEntryDto) 
        {
            // Type is assigned before the null check, so even a state built from a null DTO
            // carries its game type.
            Type = ConfigManager.Config.GetGameName("Melribex", CommonConfig.CommonGameTypes.PickBonus);

            // With a null DTO the constructor returns here, leaving Future, Past, SuperCollects
            // and PostJailReveals null and MoneyLeft at 0.
            if (pickMiniGameEntryDto == null) 
            {
                return;
            }

            // A null array stays null and null elements stay null, so consumers must check both
            // the array and each entry.
            Future = pickMiniGameEntryDto.Future == null ? null : pickMiniGameEntryDto.Future.Select(entry => entry == null ? null : new PickEntry(entry)).ToArray(); 
            Past = pickMiniGameEntryDto.Past == null ? null : pickMiniGameEntryDto.Past.Select(entry => entry == null ? null : new PickEntry(entry)).ToArray();
            // These take the DTO's own array instances, with no per-element conversion.
            SuperCollects = pickMiniGameEntryDto.SuperCollects;
            PostJailReveals = pickMiniGameEntryDto.PostJailReveals;
            MoneyLeft = pickMiniGameEntryDto.MoneyLeft;
        }
        
        public PickEntry[] Future { get; private set; }
        
        public PickEntry[] Past { get; private set; }
        
        public int[][] PostJailReveals { get; private set; }

        public int[][] SuperCollects { get; private set; }

        public decimal MoneyLeft;

        /// <summary>
        /// Unlike the constructor, Update has no null handling; it replaces every member, and
        /// MoneyLeft is read through the indexer, so that key must be present.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            // Each element goes through the dictionary constructor, so it must be a dictionary
            // holding CH and CO keys.
            Future = dictionary.GetEnumerable("Future").Select(x => new PickEntry(x.AsObjectDictionary())).ToArray();
            Past = dictionary.GetEnumerable("Past").Select(x => new PickEntry(x.AsObjectDictionary())).ToArray();
            // Each inner sequence becomes an int array, so [[1,2],[3]] becomes {{1,2},{3}}.
            SuperCollects = dictionary.GetEnumerable("SuperCollects").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();
            PostJailReveals = dictionary.GetEnumerable("PostJailReveals").Select(x => x.AsEnumerable().Select(y => y.AsInt()).ToArray()).ToArray();
            MoneyLeft = Convert.ToDecimal(dictionary["MoneyLeft"]);
        }

        public sealed class PickEntry
        {
            public int numChips;
            public bool isSimpleCollect;
            public bool isBust;
            public bool isSuperCollect;
            public int pastIndex;

            /// <summary>
            /// A null entry only logs a warning and leaves every field at its default instead of
            /// throwing.
            /// </summary>
            public PickEntry(PickMiniGameEntryDTO.FutureEntry futureEntry)
            {
                if (futureEntry == null)
                {
                    Trace.TraceWarning(string.Format(
                        "DataContract {0} should not be null when constructing {1}",
                        typeof(PickMiniGameEntryDTO.FutureEntry), GetType()));
                }
                else
                {
                    // Any non-empty CH marks a simple collect with CH[0] as the chip count; CH {5}
                    // gives numChips 5 and isSimpleCollect true.
                    if (futureEntry.CH != null && futureEntry.CH.Length > 0)
                    {
                        numChips = futureEntry.CH[0];
                        isSimpleCollect = true;
                    }

                    // CO[0] sets the two flags as opposites: true gives a super collect, false a
                    // bust; with no CO both stay false, and an entry with both CH and CO can be a
                    // simple collect and bust at once.
                    if (futureEntry.CO != null && futureEntry.CO.Length > 0)
                    {
                        isBust = !futureEntry.CO[0];
                        isSuperCollect = futureEntry.CO[0];
                    }
                }
            }

            public PickEntry(PickMiniGameEntryDTO.PastEntry pastEntry)
            {
                if (pastEntry == null)
                {
                    Trace.TraceWarning(string.Format(
                        "DataContract {0} should not be null when constructing {1}",
                        typeof(PickMiniGameEntryDTO.PastEntry), GetType()));
                }
                else
                {
                    if (pastEntry.CH != null && pastEntry.CH.Length > 0)
                    {
                        numChips = pastEntry.CH[0];
                        isSimpleCollect = true;
                    }

                    if (pastEntry.CO != null && pastEntry.CO.Length > 0)
                    {
                        isBust = !pastEntry.CO[0];
                        isSuperCollect = pastEntry.CO[0];
                    }

                    // Only past entries get an index; DTO future entries keep pastIndex 0.
                    pastIndex = pastEntry.PID;
                }
            }

            /// <summary>
            /// CH and CO are read through the indexer and must exist; PID is optional.
            /// </summary>
            public PickEntry(IDictionary<string, object> dictionary)
            {
                var chArr = dictionary["CH"].AsEnumerable().Select(x => x.AsInt()).ToArray();
                if (chArr.Length > 0)
                {
                    numChips = chArr[0];
                    isSimpleCollect = true;
                }

                // A missing PID gives -1 here, while the FutureEntry constructor leaves 0, so the
                // no-index value depends on the source.
                pastIndex = dictionary.ContainsKey("PID") ? dictionary["PID"].AsInt() : -1;
                
                // Convert.ToBoolean accepts booleans, "true"/"false" strings and numbers, where
                // any nonzero number is true.
                bool[] coArr = dictionary["CO"].AsEnumerable().Select(x => Convert.ToBoolean(x)).ToArray();
                if (coArr.Length > 0)
                {
                    isBust = !coArr[0];
                    isSuperCollect = coArr[0];
                }
            }
        }
    }
}
