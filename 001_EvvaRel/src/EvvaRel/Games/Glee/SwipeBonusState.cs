/*
 * Holds the client-side state of the swipe bonus. It is filled either from a typed DTO through the
 * constructor or from loosely typed response dictionaries through Update, which overwrites only
 * the fields whose keys are present. Futures become a jagged array of projectiles indexed by wave
 * and then drop. Coordinate pairs become DropCoords. Server values sent as one-element arrays
 * collapse to their first element. Both paths map drop type strings to the same numeric projectile
 * codes through GleeProjectile.
 */
namespace EvvaRel.Games.Glee
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using Trace = System.Diagnostics.Trace;
    using DTO = DorveRo.Network.Models.Games.Glee.MusketeerBonusDTO;
    using RequestDTO = DorveRo.Network.Models.Games.Glee.MusketeerGameRequestDTO;
    using DorveRo.Network;
    using DorveRo.Network.Models.Games.Glee;
    using System.Collections.Generic;
    public sealed class SwipeBonusState : BonusState
    {
        /// <summary>
        /// Holds the first element of the server array. The constructor sets 0 when that array is
        /// null or empty; Update leaves the old value in that case.
        /// </summary>
        public int ConsolationRemainingMax;
        /// <summary>
        /// Indexed as [wave][drop]. A wave whose drops were null in the DTO leaves its slot null.
        /// </summary>
        public GleeProjectile[][] Waves;
        public int ActNumber;
        /// <summary>
        /// The constructor makes one slot per dictionary entry, in enumeration order. Update always
        /// makes four slots, read from keys "0" through "3".
        /// </summary>
        public int[] MusketeersRemainingToStars;
        /// <summary>
        /// Has four slots once filled. Slot 0 is always 0, and slots 1 to 3 come from keys 1 to 3
        /// of the server entry.
        /// </summary>
        public int[] UnclaimedFullWinMusketeersRemainingToWinAmount;
        public int PossibleCurrentActNumber;
        public DropCoords[] RemainingUnclaimedWaveDropCoords;
        public int PossiblePriorClientSpecifiedSurvivorCount;
        /// <summary>
        /// Set only by Update, from the "CriticsPrize" dictionary.
        /// </summary>
        public CriticsPrizeStateDTO CriticsPrize;

        /// <summary>
        /// Type is assigned before the null check, so even a null DTO yields a state with its game
        /// type set and every other field at its default.
        /// </summary>
        public SwipeBonusState(DTO musketeerBonusDto)
        {
            Type = ConfigManager.Config.GetGameName("Glee", CommonConfig.CommonGameTypes.SwipeBonus);

            if (musketeerBonusDto == null)
            {
                Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(DTO), GetType()));
                return;
            }

            // Example: [5] gives 5, while null or [] gives 0.
            ConsolationRemainingMax = (musketeerBonusDto.ConsolationRemainingMax == null || musketeerBonusDto.ConsolationRemainingMax.Length == 0) ? 0 : (int)musketeerBonusDto.ConsolationRemainingMax[0];

            // If Futures is null or empty, Waves keeps its previous value, which is null for a new
            // instance.
            if (musketeerBonusDto.Futures != null)
            {
                if (musketeerBonusDto.Futures.Length > 0)
                {
                    var waveCounter = 0;
                    Waves = new GleeProjectile[musketeerBonusDto.Futures.Count()][];
                    foreach (var futurePerWave in musketeerBonusDto.Futures)
                    {
                        // The wave counter advances even when Drops is null, so later waves keep
                        // their original index.
                        if (futurePerWave.Drops != null)
                        {
                            var dropCounter = 0;
                            Waves[waveCounter] = new GleeProjectile[futurePerWave.Drops.Count()];
                            foreach (var dropPerWave in futurePerWave.Drops)
                            {
                                Waves[waveCounter][dropCounter] = new GleeProjectile(dropPerWave);
                                dropCounter++;
                            }
                        }
                        waveCounter++;
                    }
                }
            }
            ActNumber = musketeerBonusDto.ActNumber;
            // Each entry's value collapses to its first element. A null or empty value gives 0, so
            // [2] becomes 2 and [] becomes 0.
            MusketeersRemainingToStars = musketeerBonusDto.MusketeersRemainingToStars == null ? null : musketeerBonusDto.MusketeersRemainingToStars.Select(entry => { return entry.Value == null ? 0 : entry.Value.Length > 0 ? entry.Value[0] : 0; }).ToArray();

            // Each element writes the same four slots, so the values of the last element are the
            // ones kept.
            if (musketeerBonusDto.UnclaimedFullWinMusketeersRemainingToWinAmount != null)
            {                
                UnclaimedFullWinMusketeersRemainingToWinAmount = new int[4];
                foreach (Dictionary<int, decimal> val in musketeerBonusDto.UnclaimedFullWinMusketeersRemainingToWinAmount)
                {
                    UnclaimedFullWinMusketeersRemainingToWinAmount[0] = 0;
                    UnclaimedFullWinMusketeersRemainingToWinAmount[1] = (int)val[1];
                    UnclaimedFullWinMusketeersRemainingToWinAmount[2] = (int)val[2];
                    UnclaimedFullWinMusketeersRemainingToWinAmount[3] = (int)val[3];
                }
            }
            // A null entry stays null, an entry shorter than two gives (0, 0), and [1, 4] gives
            // Wave 1, Drop 4.
            RemainingUnclaimedWaveDropCoords = musketeerBonusDto.RemainingUnclaimedWaveDropCoords == null ? null : musketeerBonusDto.RemainingUnclaimedWaveDropCoords.Select(entry => { return entry == null ? null : entry == null || entry.Length < 2 ? new DropCoords(0, 0) : new DropCoords(entry[0], entry[1]); }).ToArray();

            // When absent or empty, the field stays at 0.
            if (musketeerBonusDto.PossiblePriorClientSpecifiedSurvivorCount != null && musketeerBonusDto.PossiblePriorClientSpecifiedSurvivorCount.Length > 0 )
            {
                PossiblePriorClientSpecifiedSurvivorCount = musketeerBonusDto.PossiblePriorClientSpecifiedSurvivorCount[0];
            }
        }

        /// <summary>
        /// Applies a partial update: any key missing from the dictionary leaves its field
        /// unchanged. Convert.ToInt32 accepts whichever boxed numeric type the parser produced.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            if (dictionary.ContainsKey("ActNumber"))
            {
                ActNumber = Convert.ToInt32(dictionary["ActNumber"]);
            }

            // Replaces Waves entirely. Each future is expected to carry "Drops", and each drop is
            // expected to carry Type, Chips and ConsolationAfterPresentation.
            if (dictionary.ContainsKey("Futures"))
            {
                var futuresCounter = 0;
                var futures = dictionary.GetEnumerable("Futures").ToArray();
                Waves = new GleeProjectile[futures.Count()][];
                // The foreach cast throws InvalidCastException if an element is not an
                // IDictionary<string, object>.
                foreach (IDictionary<string, object> futurePerWave in futures)
                {
                    var drops = futurePerWave.GetEnumerable("Drops").ToArray();
                    Waves[futuresCounter] = new GleeProjectile[drops.Count()];
                    var dropCounter = 0;
                    foreach (IDictionary<string, object> dropPerWave in drops)
                    {
                        var type = Convert.ToString(dropPerWave["Type"]);
                        var chips = Convert.ToInt32(dropPerWave["Chips"]);
                        var consolationAfterPresentation = Convert.ToInt32(dropPerWave["ConsolationAfterPresentation"]);
                        Waves[futuresCounter][dropCounter] = new GleeProjectile(type, chips, consolationAfterPresentation);
                        dropCounter++;
                    }
                    futuresCounter++;
                }
            }

            if (dictionary.ContainsKey("Priors"))
            {
                // throw that away
            }

            // Every element must be a List<object>, or the foreach cast throws. An empty list
            // becomes (0, 0).
            if (dictionary.ContainsKey("RemainingUnclaimedWaveDropCoords"))
            {
                var dropCoords = dictionary.GetEnumerable("RemainingUnclaimedWaveDropCoords").ToArray();
                RemainingUnclaimedWaveDropCoords = new DropCoords[dropCoords.Count()];

                var refCounter = 0;
                foreach (List<object> val in dropCoords)
                {
                    int W, D;
                    if (val.Count > 0)
                    {
                        W = val[0].AsInt();
                        D = val[1].AsInt();
                    }
                    else
                    {
                        W = 0;
                        D = 0;
                    }

                    RemainingUnclaimedWaveDropCoords[refCounter] = new DropCoords(W, D);
                    refCounter++;
                }
            }

            // An empty array keeps the previous value. The same rule holds for the two
            // survivor-count and act-number keys below.
            if (dictionary.ContainsKey("ConsolationRemainingMax"))
            {
                var ConsolationRemainingMaxs = dictionary.GetEnumerable("ConsolationRemainingMax").ToArray();

                if (ConsolationRemainingMaxs.Count() > 0)
                {
                    ConsolationRemainingMax = Convert.ToInt32(ConsolationRemainingMaxs[0]);
                }
            }

            // The nested dictionary is read by the string keys "0" to "3", and each value's first
            // element is used. Example: "0": [3] and "1": [] give slots 3 and 0.
            if (dictionary.ContainsKey("MusketeersRemainingToStars"))
            {
                MusketeersRemainingToStars = new int[4];
                var MusketeersRemainingToStar = dictionary.GetObjectDictionary("MusketeersRemainingToStars");
                var MRTSArrayElement0 = MusketeersRemainingToStar.GetEnumerable("0").ToArray();
                if (MRTSArrayElement0.Count() > 0)
                {
                    MusketeersRemainingToStars[0] = Convert.ToInt32(MRTSArrayElement0[0]);
                }
                else
                {
                    MusketeersRemainingToStars[0] = 0;
                }

                var MRTSArrayElement1 = MusketeersRemainingToStar.GetEnumerable("1").ToArray();
                if (MRTSArrayElement1.Count() > 0)
                {
                    MusketeersRemainingToStars[1] = Convert.ToInt32(MRTSArrayElement1[0]);
                }
                else
                {
                    MusketeersRemainingToStars[1] = 0;
                }

                var MRTSArrayElement2 = MusketeersRemainingToStar.GetEnumerable("2").ToArray();
                if (MRTSArrayElement2.Count() >0)
                {
                    MusketeersRemainingToStars[2] = Convert.ToInt32(MRTSArrayElement2[0]);
                }
                else
                {
                    MusketeersRemainingToStars[2] = 0;
                }

                var MRTSArrayElement3 = MusketeersRemainingToStar.GetEnumerable("3").ToArray();
                if (MRTSArrayElement3.Count() > 0)
                {
                    MusketeersRemainingToStars[3] = Convert.ToInt32(MRTSArrayElement3[0]);
                }
                else
                {
                    MusketeersRemainingToStars[3] = 0;
                }
                
            }

            // As in the constructor, slot 0 is set to 0, and the last element of the list decides
            // slots 1 to 3.
            if (dictionary.ContainsKey("UnclaimedFullWinMusketeersRemainingToWinAmount"))
            {
                UnclaimedFullWinMusketeersRemainingToWinAmount = new int[4];
                var MusketeersRemainingToStar = dictionary.GetEnumerable("UnclaimedFullWinMusketeersRemainingToWinAmount").ToArray();

                foreach (IDictionary<string, object> UnclaimedCoordsDict in MusketeersRemainingToStar)
                {                    
                    UnclaimedFullWinMusketeersRemainingToWinAmount[0] = 0;
                    UnclaimedFullWinMusketeersRemainingToWinAmount[1] = Convert.ToInt32(UnclaimedCoordsDict["1"]);
                    UnclaimedFullWinMusketeersRemainingToWinAmount[2] = Convert.ToInt32(UnclaimedCoordsDict["2"]);
                    UnclaimedFullWinMusketeersRemainingToWinAmount[3] = Convert.ToInt32(UnclaimedCoordsDict["3"]);
                }
            }

            if (dictionary.ContainsKey("PossiblePriorClientSpecifiedSurvivorCount"))
            {
                var PossiblePriorClientSpecifiedSurvivorCounts = dictionary.GetEnumerable("PossiblePriorClientSpecifiedSurvivorCount").ToArray();

                if (PossiblePriorClientSpecifiedSurvivorCounts.Count() > 0)
                {
                    PossiblePriorClientSpecifiedSurvivorCount = Convert.ToInt32(PossiblePriorClientSpecifiedSurvivorCounts[0]);
                }
            }

            if (dictionary.ContainsKey("PossibleCurrentActNumber"))
            {
                var PossibleCurrentActNumbers = dictionary.GetEnumerable("PossibleCurrentActNumber").ToArray();

                if (PossibleCurrentActNumbers.Count() > 0)
                {
                    PossibleCurrentActNumber = Convert.ToInt32(PossibleCurrentActNumbers[0]);
                }
            }

            // Round-trips the loose dictionary through JSON with Json.NET so that its keys bind to
            // the typed CriticsPrizeStateDTO properties. This is the same key that
            // SwipeBonusInProgressComponent builds from "CriticsPrizeAvailable".
            if(dictionary.ContainsKey("CriticsPrize"))
            {
                string jsonData = JsonConvert.SerializeObject(dictionary["CriticsPrize"].AsObjectDictionary());
                CriticsPrize = JsonConvert.DeserializeObject<CriticsPrizeStateDTO>(jsonData);
            }
        }

        /// <summary>
        /// A single thrown object within a wave. Type is a numeric code from SetTypeFromString,
        /// Credits comes from Chips, and Consolation comes from ConsolationAfterPresentation.
        /// </summary>
        public class GleeProjectile
        {
            public int Type;
            public int Credits;
            public int Consolation;

            /// <summary>
            /// A null drop leaves every field 0, which is the Tomato code.
            /// </summary>
            public GleeProjectile(DTO.PerDrop perDrop)
            {
                if (perDrop == null)
                {
                    Trace.TraceWarning(string.Format("DataContract {0} should not be null when constructing {1}", typeof(DTO.PerDrop), GetType()));
                    return;
                }
                SetTypeFromString(perDrop.Type);
                Credits = (int)perDrop.Chips;
                Consolation = (int)perDrop.ConsolationAfterPresentation;
            }
            /// <summary>
            /// Takes the numeric code as given and sets consolation to 0.
            /// </summary>
            public GleeProjectile(int type, int credits)
            {
                Type = type;
                Credits = credits;
                Consolation = 0;
            }
            public GleeProjectile(string type, int credits, int consolation)
            {
                SetTypeFromString(type);
                Credits = credits;
                Consolation = consolation;
            }

            /// <summary>
            /// "Tomato" maps to 0, "BananaPeel" and "Watermelon" map to 1, and "Cabbage" maps to 2.
            /// Any other string, including null, falls to default and also maps to 2.
            /// </summary>
            void SetTypeFromString(string type)
            {
                switch (type)
                {
                    case "Tomato":
                        Type = 0;
                        break;
                    case "BananaPeel":
                    case "Watermelon":
                        Type = 1;
                        break;
                    default:
                    case "Cabbage":
                        Type = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// A wave and drop number pair. The parameterless constructor leaves both at 0.
        /// </summary>
        public class DropCoords
        {
            public int Wave;
            public int Drop;

            public DropCoords()
            {

            }

            public DropCoords(int w, int d)
            {
                Wave = w;
                Drop = d;
            }
        }
    }
}
