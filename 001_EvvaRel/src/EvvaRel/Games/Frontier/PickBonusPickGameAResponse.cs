/*
 * Wraps a pick-game A response, keeping its Common data and the first flipped value.
 */
using System.Diagnostics;
using DorveRo.Network.Models.Games.Frontier;
using Common = DorveRo.Network.Models.Common;

namespace EvvaRel.Games.Frontier
{
    public sealed class PickBonusPickGameAResponse
    {
        public Common Common { get; private set; }

        public string flippedValue { get; private set; }

        public PickBonusPickGameAResponse(PickAResponseDTO pickAResponseDto)
        {
            if (pickAResponseDto == null)
            {
                Trace.TraceWarning("DataContract {0} should not be null when constructing {1}", typeof(PickAResponseDTO), GetType());
                return;
            }

            Common = pickAResponseDto.Common;
            // A null or empty Flipped defaults to "Wild". A null DTO instead leaves flippedValue
            // null after tracing a warning.
            this.flippedValue = pickAResponseDto.Flipped == null  || pickAResponseDto.Flipped.Length == 0 ? "Wild" : pickAResponseDto.Flipped[0];
        }
    }
}
