/*
 * Holds one generic wheel bonus in either of two shapes, filled from a server DTO when it is built
 * or from a key-value dictionary through Update. Both paths write to the same properties, and each
 * path leaves the other shape's fields alone, so single-wheel and staged values can sit side by
 * side on one instance. MoneyLeft is the only value both shapes write: the single wheel copies
 * ChipTotal into it, while the staged wheel reads its own money field.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;

namespace EvvaRel.Games.Generic
{
    /// <summary>
    /// A wheel bonus of the generic games. The single-wheel game (Luxor) fills Wheel and its spin;
    /// the staged game (MonsterManiacs) fills one wheel per stage in WheelList, the landing slice of
    /// each stage in IndexList, and WheelIndex, the first stage not yet shown. A wheel is a list of
    /// slices, each slice an array whose first value is its chips.
    /// </summary>
    public sealed class WheelBonusState : BonusState
    {
        public WheelBonusState(DorveRo.Network.Models.Games.Luxor.WheelGameInPlayDTO wheelGameInPlayDto, string type)
        {
            Type = type;

            // A null DTO leaves only Type set; every other property keeps its default, so the
            // wheel arrays stay null.
            if (wheelGameInPlayDto == null)
            {
                return;
            }

            Wheel = wheelGameInPlayDto.Wheel;
            SpunIndex = wheelGameInPlayDto.SpunIndex;
            SpunChips = wheelGameInPlayDto.SpunChips;
            ChipTotal = wheelGameInPlayDto.ChipTotal;
            MoneyLeft = wheelGameInPlayDto.ChipTotal;
            WheelShown = wheelGameInPlayDto.WheelShown;
        }

        public WheelBonusState(DorveRo.Network.Models.Games.MonsterManiacs.WheelMiniGameEntryDTO wheelMiniGameEntryDto, string type)
        {
            Type = type;

            if (wheelMiniGameEntryDto == null)
            {
                return;
            }

            MoneyLeft = (long)wheelMiniGameEntryDto.MoneyLeft;
            // Stage 0 is the chip wheel and stage 1 the multiplier wheel; IndexList and WheelIndex
            // use the same order.
            WheelList = new[] { ToWheel(wheelMiniGameEntryDto.ChipWheelSlices), ToWheel(wheelMiniGameEntryDto.MultiplierWheelSlices) };
            IndexList = new[]
            {
                wheelMiniGameEntryDto.ChipWheel == null ? 0 : wheelMiniGameEntryDto.ChipWheel.SI,
                wheelMiniGameEntryDto.MultWheel == null ? 0 : wheelMiniGameEntryDto.MultWheel.SI
            };
            // Each stage flagged SH adds one. If the chip wheel is flagged and the multiplier is
            // not, the result is 1, so the multiplier stage is next; if both are flagged, the
            // result is 2, past the last stage.
            WheelIndex = (wheelMiniGameEntryDto.ChipWheel != null && wheelMiniGameEntryDto.ChipWheel.SH ? 1 : 0)
                         + (wheelMiniGameEntryDto.MultWheel != null && wheelMiniGameEntryDto.MultWheel.SH ? 1 : 0);
        }

        public int[][] Wheel { get; private set; }
        public long SpunIndex { get; private set; }
        public long SpunChips { get; private set; }
        public long ChipTotal { get; private set; }
        public bool WheelShown { get; private set; }

        public int[][][] WheelList { get; private set; }
        public int[] IndexList { get; private set; }
        public int WheelIndex { get; private set; }

        public long MoneyLeft { get; private set; }

        /// <summary>
        /// Takes a triggered or resumed wheel in either game's keys; a key that is absent keeps
        /// the value before.
        /// </summary>
        public void Update(IDictionary<string, object> dictionary)
        {
            // The two key groups are checked separately, so a dictionary carrying both shapes
            // updates both, and the staged group's MoneyLeft is written last.
            if (dictionary.ContainsKey("Wheel"))
            {
                Wheel = dictionary.GetEnumerable("Wheel").Select(slice => slice.AsEnumerable().Select(x => x.AsInt()).ToArray()).ToArray();
                SpunIndex = dictionary.GetLong("SpunIndex");
                SpunChips = dictionary.GetLong("SpunChips");
                ChipTotal = dictionary.GetLong("ChipTotal");
                MoneyLeft = ChipTotal;
                WheelShown = dictionary.GetBool("WheelShown");
            }

            if (dictionary.ContainsKey("ChipWheelSlices"))
            {
                WheelList = new[] { ToWheel(dictionary, "ChipWheelSlices"), ToWheel(dictionary, "MultiplierWheelSlices") };
                IDictionary<string, object> chipWheel = dictionary.GetObjectDictionary("ChipWheel");
                IDictionary<string, object> multWheel = dictionary.GetObjectDictionary("MultWheel");
                // A missing ChipWheel or MultWheel entry gives landing slice 0 and counts as not
                // shown.
                IndexList = new[] { chipWheel == null ? 0 : chipWheel.GetInt("SI"), multWheel == null ? 0 : multWheel.GetInt("SI") };
                WheelIndex = (chipWheel != null && chipWheel.GetBool("SH") ? 1 : 0) + (multWheel != null && multWheel.GetBool("SH") ? 1 : 0);
                MoneyLeft = (long)dictionary.GetDecimal("MoneyLeft");
            }
        }

        private static int[][] ToWheel(IEnumerable<decimal> slices)
        {
            // Each slice becomes a one-value array holding its chips, with the decimal cut to int
            // by truncation: slices 100 and 250.0 give [[100], [250]], and no slices give an empty
            // wheel.
            return slices == null ? new int[0][] : slices.Select(value => new[] { (int)value }).ToArray();
        }

        private static int[][] ToWheel(IDictionary<string, object> dictionary, string key)
        {
            // An absent key yields an empty wheel rather than null, so after Update has read
            // staged keys, WheelList holds two non-null arrays.
            return dictionary.ContainsKey(key) ? ToWheel(dictionary.GetEnumerable(key).Select(x => x.AsDecimal())) : new int[0][];
        }
    }
}
