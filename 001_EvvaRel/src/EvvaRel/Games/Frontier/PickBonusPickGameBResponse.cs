/*
 * Wraps a pick-game B response: its Common data, the first flipped value and the chips awarded.
 */
using System.Diagnostics;
using DorveRo.Network.Models.Games.Frontier;
using Common = DorveRo.Network.Models.Common;

namespace EvvaRel.Games.Frontier
{
    public sealed class PickBonusPickGameBResponse
    {
        public Common Common { get; private set; }

        public string flippedValue { get; private set; }

        public int chipsAwarded { get; private set; }

        public PickBonusPickGameBResponse(PickBResponseDTO pickBResponseDto)
        {
            if (pickBResponseDto == null)
            {
                Trace.TraceWarning("DataContract {0} should not be null when constructing {1}", typeof(PickBResponseDTO), GetType());                
                return;
            }

            Common = pickBResponseDto.Common;
            this.flippedValue = pickBResponseDto.Flipped == null  || pickBResponseDto.Flipped.Length == 0 ? "Wild" : pickBResponseDto.Flipped[0];
            // Missing values fall back to "Wild" for the flip and -1 for chips, which keeps a
            // missing award apart from a reported 0. A null DTO leaves them at null and 0.
            this.chipsAwarded = pickBResponseDto.ChipsAwardedIfWin == null  || pickBResponseDto.ChipsAwardedIfWin.Length == 0 ? -1 :  pickBResponseDto.ChipsAwardedIfWin[0];
        }
    }
}
