/*
 * Holds the wheel bonus state: a chip-wheel result, a multiplier-wheel result, the slice values of
 * each wheel, and the money left. It is filled from the typed entry DTO at construction and can
 * later be refreshed from a loosely typed dictionary through Update. Each wheel result is a nested
 * SpinEntry holding the spun index, a number and a shown flag.
 */
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_002;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace EvvaRel.Games.Mirage
{
    public sealed class WheelBonusState : BonusState
    {
        public WheelBonusState(WheelMiniGameEntryDTO wheelMiniGameEntryDto)
        {
            // Type is set before the null check, so a null DTO still gives a state tagged with the
            // wheel bonus name, with its wheel data left null and MoneyLeft zero.
            Type = ConfigManager.Config.GetGameName(_names.Mirage, CommonConfig.CommonGameTypes.WheelBonus);

            if (wheelMiniGameEntryDto == null)
            {
                return;
            }

            // Each wheel is wrapped only when present, so a missing wheel stays null instead of
            // becoming an empty SpinEntry.
            ChipWheel = wheelMiniGameEntryDto.ChipWheel == null ? null : new SpinEntry(wheelMiniGameEntryDto.ChipWheel);
            MultiplierWheel = wheelMiniGameEntryDto.MultWheel == null ? null : new SpinEntry(wheelMiniGameEntryDto.MultWheel);
            MoneyLeft = wheelMiniGameEntryDto.MoneyLeft;
            // Slice values are cast to int one by one. A null list stays null rather than becoming
            // empty.
            ChipWheelSlices = wheelMiniGameEntryDto.ChipWheelSlices == null
                                    ? null
                                    : wheelMiniGameEntryDto.ChipWheelSlices.Select(entry => (int)entry).ToArray();
            MultiplierWheelSlices = wheelMiniGameEntryDto.MultiplierWheelSlices == null
                                        ? null
                                        : wheelMiniGameEntryDto.MultiplierWheelSlices.Select(entry => (int)entry).ToArray();
        }

        public SpinEntry ChipWheel { get; private set; }

        public int[] ChipWheelSlices;

        public decimal MoneyLeft { get; private set; }

        public int[] MultiplierWheelSlices;

        public SpinEntry MultiplierWheel { get; private set; }

        /// <summary>
        /// Overwrites all five values from dictionary keys. The keys use the DTO's short names, for
        /// example MultWheel for MultiplierWheel.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            ChipWheel = new SpinEntry(dictionary.GetObjectDictionary("ChipWheel"));
            MultiplierWheel = new SpinEntry(dictionary.GetObjectDictionary("MultWheel"));
            MoneyLeft = dictionary.GetDecimal("MoneyLeft");
            ChipWheelSlices = dictionary.GetEnumerable("ChipWheelSlices").Select(x => x.AsInt()).ToArray();
            MultiplierWheelSlices = dictionary.GetEnumerable("MultiplierWheelSlices").Select(x => x.AsInt()).ToArray();
        }

        public sealed class SpinEntry
        {
            public SpinEntry(WheelMiniGameEntryDTO.Entry entry)
            {
                // A null entry logs a warning and leaves the properties at their defaults: index
                // 0, number 0, not shown.
                if (entry == null)
                {
                    Trace.TraceWarning("DataContract {0} should not be null when constructing {1}", typeof(WheelMiniGameEntryDTO.Entry), GetType());
                    return;
                }

                SpunIndex = entry.SI;
                Numeric = entry.N;
                HasBeenShown = entry.SH;
            }

            public SpinEntry(IDictionary<string, object> dictionary)
            {
                // Reads the same three fields as the DTO constructor, using the short keys SI, N
                // and SH.
                SpunIndex = dictionary.GetInt("SI");
                Numeric = dictionary.GetInt("N");
                HasBeenShown = dictionary.GetBool("SH");
            }

            public bool HasBeenShown { get; private set; }

            public int Numeric { get; private set; }

            public int SpunIndex { get; private set; }
        }
    }
}
