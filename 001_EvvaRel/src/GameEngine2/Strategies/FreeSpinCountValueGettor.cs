/*
 * Reads the free-spin counters from the writable game model. GetTotalCount returns how many free
 * spins have been used, and GetLatestCount returns how many remain. Both default to 0 when a key
 * is absent.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
    public class FreeSpinCountValueGettor : AAccumulatorValueGettor
    {
        protected int freeSpinCountMax = 40;
        public int FreeSpinCountMax
        {
            get { return freeSpinCountMax; }
            set { freeSpinCountMax = value; }
        }

        public override int GetTotalCount()
        {
            int FreeSpinsTotalCount = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsTotal", 0);
            int FreeSpinsRemainingCount = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsRemaining", 0);
            // Spins already played. For example, a total of 10 with 3 remaining gives 7.
            return FreeSpinsTotalCount - FreeSpinsRemainingCount;
        }

        public override int GetLatestCount()
        {
            return GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("FreeSpinsRemaining", 0);
        }
    }
}
