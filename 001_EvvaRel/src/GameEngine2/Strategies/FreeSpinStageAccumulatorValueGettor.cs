/*
 * Accumulator value source for a free-spin stage. The total count is read from the writable model,
 * while the latest count comes from the first entry of
 * FreeSpinStageCountModelStrategy.LatestCount.
 */
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class FreeSpinStageAccumulatorValueGettor : AAccumulatorValueGettor
    {
        public override int GetTotalCount()
        {
            int totalCount = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AccumulatorTotalCount", 0);

            return totalCount;
        }

        public override int GetLatestCount()
        {
            int latestCount = 0;

            //We have to pull our model for the latest count
            FreeSpinStageCountModelStrategy model = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<FreeSpinStageCountModelStrategy>();

            // A missing model, a null array or an empty array all leave the result at 0.
            if (model != null && model.LatestCount != null && model.LatestCount.Length > 0) 
            {   
                // Only the first element is used; any further entries are ignored.
                latestCount = model.LatestCount[0];
            }

            return latestCount;
        }
    }
}
