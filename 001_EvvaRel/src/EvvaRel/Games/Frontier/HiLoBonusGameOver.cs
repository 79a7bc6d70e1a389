/*
 * Unpacks a hi-lo game-over DTO into four parallel history lists and a running total. Each row of
 * PastShownActualHighPaid is split by position into shown value, actual value, high/low decision
 * and payout, so index i in every list describes the same flip. totalWon is the sum of all payouts
 * plus the first PossibleGameOverPrize entry when there is one.
 */
using System.Diagnostics;
using DorveRo.Network.Models.Games.Frontier;

namespace EvvaRel.Games.Frontier
{
    public sealed class HiLoBonusGameOver
    {
        public HiLoBonusGameOver(HiLoGameOverDTO hiLoGameOverDto)
        {
            // A null DTO leaves all four lists null and won false, so callers reading PastShown
            // must handle null.
            if (hiLoGameOverDto == null)
            {
                Trace.TraceWarning("DataContract {0} should not be null when constructing {1}", typeof(HiLoGameOverDTO), GetType());                
                return;
            }

            this.totalWon = 0;

            this.won = hiLoGameOverDto.Won;
            this.PossibleGameOverPrize = hiLoGameOverDto.PossibleGameOverPrize == null || hiLoGameOverDto.PossibleGameOverPrize.Length == 0 ? 0 : hiLoGameOverDto.PossibleGameOverPrize[0];
            PastShown = new System.Collections.Generic.List<int>();
            PastActuals = new System.Collections.Generic.List<int>();
            PastDecisions = new System.Collections.Generic.List<bool>();
            PastPays = new System.Collections.Generic.List<int>();

            if (hiLoGameOverDto.PastShownActualHighPaid != null)
            {
                for (int i = 0; i < hiLoGameOverDto.PastShownActualHighPaid.Length; i++)
                {
                    // Each row must hold at least four entries, and position 2 is read as a flag
                    // where any nonzero value becomes true. Example: rows {5,9,1,100} and
                    // {9,3,0,0} with prize {50} give PastDecisions [true,false] and totalWon 150.
                    PastShown.Add(hiLoGameOverDto.PastShownActualHighPaid[i][0]);
                    PastActuals.Add(hiLoGameOverDto.PastShownActualHighPaid[i][1]);
                    PastDecisions.Add(hiLoGameOverDto.PastShownActualHighPaid[i][2] != 0);
                    PastPays.Add(hiLoGameOverDto.PastShownActualHighPaid[i][3]);
                    this.totalWon += hiLoGameOverDto.PastShownActualHighPaid[i][3];
                }
            }

            if (hiLoGameOverDto.PossibleGameOverPrize != null && hiLoGameOverDto.PossibleGameOverPrize.Length > 0)
            {
                this.totalWon += hiLoGameOverDto.PossibleGameOverPrize[0];
            }

        }

        public System.Collections.Generic.List<int> PastActuals { get; private set; }

        public System.Collections.Generic.List<bool> PastDecisions { get; private set; }

        public System.Collections.Generic.List<int> PastPays { get; private set; }

        public System.Collections.Generic.List<int> PastShown { get; private set; }

        public int PossibleGameOverPrize { get; private set; }

        public int totalWon { get; private set; }

        public bool won { get; private set; }

    }

}
