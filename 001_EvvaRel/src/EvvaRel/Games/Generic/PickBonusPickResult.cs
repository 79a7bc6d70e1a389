using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.Tiberius;

namespace EvvaRel.Games.Generic
{
    /// <summary>
    /// A pick answered with Common only, as the generic pick bonuses' pick and claim requests
    /// are.
    /// </summary>
    public class PickBonusPickResult : IPickResult
    {
        public PickBonusPickResult(BonusGameResultDTO bonusGameResultDto)
        {
            CommonValue = bonusGameResultDto.Common;
        }

        public Common CommonValue { get; private set; }
    }
}
