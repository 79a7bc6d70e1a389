using DorveRo.Network.Models;

namespace EvvaRel.Games.Generic
{
    /// <summary>
    /// The server's answer to one wheel-bonus spin or claim of the generic games. A claim answers
    /// with Common only; a retry answers with the slice it landed on, the chips that slice may
    /// pay (empty when it landed on collect) and, when the spin forced a collect, what the game
    /// pays out.
    /// </summary>
    public class WheelBonusSpinResult
    {
        public WheelBonusSpinResult(DorveRo.Network.Models.Games.Tiberius.BonusGameResultDTO bonusGameResultDto)
        {
            Common = bonusGameResultDto.Common;
        }

        public WheelBonusSpinResult(DorveRo.Network.Models.Games.Luxor.WheelRetryEagerResponseDTO responseDto)
            : this(responseDto.SpunIndex, responseDto.PossibleSpunChips, responseDto.RepresentsForceCollect, responseDto.ChipPayoutIfForceGameOver)
        {
            Common = responseDto.Common;
        }

        public WheelBonusSpinResult(DorveRo.Network.Models.Games.Luxor.WheelRetryLazyResponseDTO responseDto)
            : this(responseDto.SpunIndex, responseDto.PossibleSpunChips, responseDto.RepresentsForceCollect, responseDto.ChipPayoutIfForceGameOver)
        {
        }

        private WheelBonusSpinResult(int spunIndex, long[] possibleSpunChips, bool representsForceCollect, long[] chipPayoutIfForceGameOver)
        {
            SpunIndex = spunIndex;
            PossibleSpunChips = possibleSpunChips ?? new long[0];
            RepresentsForceCollect = representsForceCollect;
            ChipPayoutIfForceGameOver = chipPayoutIfForceGameOver ?? new long[0];
        }

        /// <summary>
        /// Null for a lazy retry, which carries no Common.
        /// </summary>
        public Common Common { get; private set; }
        public int SpunIndex { get; private set; }
        public long[] PossibleSpunChips { get; private set; }
        public bool RepresentsForceCollect { get; private set; }
        public long[] ChipPayoutIfForceGameOver { get; private set; }
    }
}
