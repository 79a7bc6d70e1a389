using UnityEngine;

using GameEngine2;

namespace GameEngine2.ModelStrategies
{
	public class FreeSpinStageCountModelStrategy : AModelStrategy
	{
		public int? CurrentStage { get; set; }
		public int[] PerStageCounts { get; set; }
		public int[] LatestCount { get; set; }

		public override void processData()
		{
			// The running total persists in the writable model across responses and starts at 0
			// when absent.
			int perStageCountTotal = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("AccumulatorTotalCount", 0);

			// When LatestCount is present, only its first element is added and PerStageCounts is
			// ignored. For example, a total of 10 with LatestCount {2} becomes 12.
			if (LatestCount != null && LatestCount.Length > 0)
			{
				//use the latest count. because the latest count might not be newest total
				int latestCount = LatestCount[0];
				perStageCountTotal += latestCount;

			}
			//else we've never spun yet, so just add all counts
			else if (PerStageCounts != null)
			{
				foreach (var stageCount in PerStageCounts)
				{
					//then we have a new count for this current stage.
					perStageCountTotal += stageCount;
				}
			}

			//write back the new total.
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("AccumulatorTotalCount", perStageCountTotal);
		}
	}
}
