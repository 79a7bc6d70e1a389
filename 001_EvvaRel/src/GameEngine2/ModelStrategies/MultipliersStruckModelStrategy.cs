/*
 * Adds the first struck multiplier onto the model's stored "WinMultiplier".
 */
using GameEngine2.ModelStrategies;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class MultipliersStruckModelStrategy : AModelStrategy
	{
		public int[] MultipliersStruck {get;set;}
		
		public MultipliersStruckModelStrategy (){}
		
		public override void processData()
		{
			int singleMultiplier = 0;
			
			// Only index 0 is used. A null or empty array, or a value of zero or less, leaves the
			// model untouched.
			if(MultipliersStruck != null && MultipliersStruck.Length > 0)
			{
				singleMultiplier = MultipliersStruck[0];
			}

			if(singleMultiplier > 0)
			{
				int currentWinMultiplier = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<int>("WinMultiplier", 0);
				
				// A stored 0 is treated as 1 before adding: stored 0 with a strike of 2 gives 3,
				// and stored 3 with a strike of 2 gives 5.
				if(currentWinMultiplier == 0)
				{
					currentWinMultiplier++;
				}

				currentWinMultiplier+=singleMultiplier;

				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("WinMultiplier", currentWinMultiplier);
			}
		}
	}
}
