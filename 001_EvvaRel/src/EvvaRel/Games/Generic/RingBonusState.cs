/*
 * Holds a wheel bonus snapshot. The constructor copies the slice values, winnings, spun index and
 * display factor from a wheel mini-game DTO, or sets only the type when the DTO is null. Update
 * replaces all four from a server message.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.PiratesCove;

namespace EvvaRel.Games.Generic
{
    public class RingBonusState: BonusState
    {
        public long[] ChipWheelSlices;

        public RingBonusState(WheelMiniGameEntryDTO wheelMiniGameEntryDto, string type)
        {
            Type = type;

            if (wheelMiniGameEntryDto == null)
            {
                return;
            }

            ChipWheelSlices = wheelMiniGameEntryDto.ChipValues;
            MoneyLeft = wheelMiniGameEntryDto.MoneyLeft;
            SpunIndex = wheelMiniGameEntryDto.Index;
            WheelDisplayFactor = wheelMiniGameEntryDto.ChipWheelFactor;
        }

        public decimal SpunIndex { get; private set; }
        public decimal MoneyLeft { get; private set; }
        public decimal WheelDisplayFactor { get; private set; }

        public void Update(IDictionary<string, object> dictionary)
        {
            // All four keys are read without presence checks, so unlike PickBonusState.Update,
            // every call replaces every field.
            ChipWheelSlices = dictionary.GetEnumerable("ChipValues").Select(x => x.AsLong()).ToArray();
            MoneyLeft = dictionary.GetDecimal("MoneyLeft");
            SpunIndex = dictionary.GetDecimal("Index");
            WheelDisplayFactor = dictionary.GetDecimal("ChipWheelFactor");
        }
    }
}
