/*
 * Builds the bonus-state form of a hi-lo game over, tagged with the Frontier slots game name. It
 * unpacks the same positional history rows and running total as HiLoBonusGameOver. MetaData builds
 * it from the first HiLoGameOver entry, or from an empty DTO when there is none.
 */
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network.Models.Games.Frontier;

namespace EvvaRel.Games.Frontier
{
    public sealed class HiLoBonusGameOverState : BonusState
    {

        public bool won { get; private set; }

        public int totalWon { get; private set; }

        public List<int> PastShown { get; private set; }
        public List<int> PastActuals { get; private set; }

        public List<bool> PastDecisions { get; private set; }

        public List<int> PastPays { get; private set; }

        public HiLoBonusGameOverState(HiLoGameOverDTO hiLoGameOverDto)
        {
            // Type is set before the null check, so even a null DTO yields a state with Type
            // filled, won false and all lists null.
            Type = ConfigManager.Config.GetGameName("Frontier", CommonConfig.CommonGameTypes.Slots);

            if (hiLoGameOverDto == null)
            {
                Trace.TraceWarning("DataContract {0} should not be null when constructing {1}", typeof(HiLoGameOverDTO), GetType());
                return;
            }

            this.totalWon = 0;

            this.won = hiLoGameOverDto.Won;
            PastShown = new List<int>();
            PastActuals = new List<int>();
            PastDecisions = new List<bool>();
            PastPays = new List<int>();

            if (hiLoGameOverDto.PastShownActualHighPaid != null)
            {
                for (int i = 0; i < hiLoGameOverDto.PastShownActualHighPaid.Length; i++)
                {
                    PastShown.Add(hiLoGameOverDto.PastShownActualHighPaid[i][0]);
                    PastActuals.Add(hiLoGameOverDto.PastShownActualHighPaid[i][1]);
                    PastDecisions.Add(hiLoGameOverDto.PastShownActualHighPaid[i][2] != 0);
                    PastPays.Add(hiLoGameOverDto.PastShownActualHighPaid[i][3]);
                    // totalWon first sums the payout column, then adds the first possible
                    // game-over prize. For example, payouts 20 and 30 with prize 10 give 60.
                    this.totalWon += hiLoGameOverDto.PastShownActualHighPaid[i][3];
                }
            }

            if (hiLoGameOverDto.PossibleGameOverPrize != null && hiLoGameOverDto.PossibleGameOverPrize.Length > 0)
            {
                this.totalWon += hiLoGameOverDto.PossibleGameOverPrize[0];
            }
        }
    }
}
