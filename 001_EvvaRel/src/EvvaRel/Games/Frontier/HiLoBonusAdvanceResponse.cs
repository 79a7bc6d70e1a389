/*
 * Converts a hi-lo play result DTO into a read-only response. It takes the first element of each
 * array-wrapped field and wraps the first game-over entry in a HiLoBonusGameOver.
 */
using System.Diagnostics;
using DorveRo.Network.Models.Games.Frontier;
using Common = DorveRo.Network.Models.Common;

namespace EvvaRel.Games.Frontier
{
    public sealed class HiLoBonusAdvanceResponse
    {
        public int ActualValueFlipped { get; private set; }

        public int AwardForSuccessfulFlip { get; private set; }

        public Common Common { get; private set; }

        public HiLoBonusGameOver GameOver { get; private set; }
        
        public HiLoBonusAdvanceResponse(HiLoPlayResultDTO hiLoPlayResultDto)
        {
            // A null DTO only traces a warning, and every property keeps its default: 0, 0, a null
            // Common and a null GameOver.
            if (hiLoPlayResultDto == null)
            {
                Trace.TraceWarning("DataContract {0} should not be null when constructing {1}", typeof(HiLoPlayResultDTO), GetType());                
                return;
            }

            ActualValueFlipped = hiLoPlayResultDto.ActualValueFlipped;
            AwardForSuccessfulFlip = hiLoPlayResultDto.AwardedForSuccessfulFlip == null  || hiLoPlayResultDto.AwardedForSuccessfulFlip.Length == 0 ? 0 : hiLoPlayResultDto.AwardedForSuccessfulFlip[0];
            Common = hiLoPlayResultDto.Common;
            // GameOver stays null when the DTO carries no game-over entry, so a non-null value
            // signals that this flip ended the bonus.
            GameOver = hiLoPlayResultDto.GameOver == null || hiLoPlayResultDto.GameOver.Length == 0
                ? null
                : new HiLoBonusGameOver(hiLoPlayResultDto.GameOver[0]);
        }
    }
}
