/*
 * Holds the state of a wheel bonus round, built from cosmetic wheel data and a
 * WheelMiniGameEntryDTO, or refreshed from a dictionary through Update. The constructor flattens
 * the cosmetic slice table into IndexedPrimarySlices, keeping the first value of each slice. Past
 * and Future spins are merged into one SpinEntries list, past first, with HasBeenShown marking
 * which side each came from. MoneyLeft and WheelDisplayFactor come from the same source as the
 * spins.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_003;

namespace EvvaRel.Games.Melribex
{
    public sealed class WheelBonusState : BonusState
    {
        public int[] ChipWheelSlices;

        public List<SpinEntry> SpinEntries;

        public WheelBonusState(CosmeticSupport cosmeticSupport, WheelMiniGameEntryDTO wheelMiniGameEntryDto)
        {           
            // Type is set before any null check, so it is present even when both arguments are
            // null.
            Type = ConfigManager.Config.GetGameName("Melribex", CommonConfig.CommonGameTypes.WheelBonus);
       
            // Without cosmetic data or with an empty table, IndexedPrimarySlices stays null.
            if (cosmeticSupport != null && cosmeticSupport.IndexedWheelSlicesForOrderedWheels.Length > 0)
            {
                // One row per wheel.
                IndexedPrimarySlices = new decimal[cosmeticSupport.IndexedWheelSlicesForOrderedWheels.Length][];

                for (int i = 0; i < IndexedPrimarySlices.Length; i++)
                {
                    // Every row takes wheel 0's slice count, so each wheel needs at least that
                    // many slices, and any slices beyond it are not copied.
                    IndexedPrimarySlices[i] = new decimal[cosmeticSupport.IndexedWheelSlicesForOrderedWheels[0].Length];
                    
                    for (int j = 0; j < cosmeticSupport.IndexedWheelSlicesForOrderedWheels[0].Length; j++)
                    {
                        // A slice {250, 2} yields 250; an empty slice yields 0.
                        if (cosmeticSupport.IndexedWheelSlicesForOrderedWheels[i][j].Length > 0)
                        {
                            IndexedPrimarySlices[i][j] = cosmeticSupport.IndexedWheelSlicesForOrderedWheels[i][j][0];
                        }
                        else
                        {
                            IndexedPrimarySlices[i][j] = new decimal(0);
                        }
                    }
                }
            }

            // With a null DTO, SpinEntries stays null and MoneyLeft and WheelDisplayFactor stay 0.
            if (wheelMiniGameEntryDto != null)
            {
                SpinEntries = new List<SpinEntry>();
                
                // Past entries are added before future ones, so list order is shown spins first;
                // null entries are skipped, unlike in PickBonusState, which keeps them.
                if (wheelMiniGameEntryDto.Past != null)
                {
                    foreach (WheelMiniGameEntryDTO.Entry entry in wheelMiniGameEntryDto.Past)
                    {
                        if (entry != null)
                        {
                            SpinEntries.Add(new SpinEntry(entry, true));
                        }
                    }
                }

                if (wheelMiniGameEntryDto.Future != null)
                {
                    foreach (WheelMiniGameEntryDTO.Entry entry in wheelMiniGameEntryDto.Future)
                    {
                        if (entry != null)
                        {
                            SpinEntries.Add(new SpinEntry(entry, false));
                        }
                    }
                }

                MoneyLeft = wheelMiniGameEntryDto.MoneyLeft;
                WheelDisplayFactor = wheelMiniGameEntryDto.WheelDisplayFactor;
            }
        }

        public SpinEntry ChipWheel { get; private set; }

        public decimal[][] IndexedPrimarySlices { get; private set; }

        public decimal MoneyLeft { get; private set; }

        /// <summary>
        /// Update builds a new list rather than appending, keeping the same past-then-future order
        /// and flags as the constructor.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            SpinEntries = new List<SpinEntry>();

            foreach (var x in dictionary.GetEnumerable("Past"))
            {
                if (x != null)
                {
                    // The as cast yields null for a non-dictionary element, and that null is
                    // handed to the SpinEntry dictionary constructor.
                    SpinEntries.Add(new SpinEntry(x as IDictionary<string, object>, true));
                }
            }

            foreach (var x in dictionary.GetEnumerable("Future"))
            {
                if (x != null)
                {
                    SpinEntries.Add(new SpinEntry(x as IDictionary<string, object>, false));
                }
            }

            // Both amounts are overwritten on every update.
            MoneyLeft = dictionary.GetDecimal("MoneyLeft");
            WheelDisplayFactor = dictionary.GetDecimal("WheelDisplayFactor");
        }

        public decimal WheelDisplayFactor { get; private set; }

        /// <summary>
        /// One wheel spin: the slice index landed on, its win or collect values, and whether it was
        /// already shown.
        /// </summary>
        public sealed class SpinEntry
        {
            /// <summary>
            /// Reads SI and WC from the dictionary and takes HasBeenShown from the caller.
            /// </summary>
            public SpinEntry(IDictionary<string, object> dictionary, bool hasBeenShown)
            {
                SpunIndex = dictionary.GetInt("SI");
                WinOrCollect = dictionary.GetList("WC");
                HasBeenShown = hasBeenShown;
            }

            public SpinEntry(WheelMiniGameEntryDTO.Entry entry, bool hasBeenShown)
            {
                // A null entry logs a warning and leaves SpunIndex 0, WinOrCollect null and
                // HasBeenShown false, whatever hasBeenShown was passed.
                if (entry == null)
                {
                    Trace.TraceWarning(string.Format(
                        "DataContract {0} should not be null when constructing {1}",
                        typeof(WheelMiniGameEntryDTO.Entry), GetType()));
                }
                else
                {
                    SpunIndex = entry.SI;
                    // WC values are boxed into a list of objects, so both constructors expose the
                    // same IList<object> shape.
                    WinOrCollect = entry.WC.Cast<object>().ToList();
                    HasBeenShown = hasBeenShown;
                }
            }

            public bool HasBeenShown { get; private set; }

            public int SpunIndex { get; private set; }

            public IList<object> WinOrCollect { get; private set; }
        }
    }
}
