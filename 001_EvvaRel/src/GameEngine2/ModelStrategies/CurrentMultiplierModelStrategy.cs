/*
 * Copies a received CurrentMultiplier into the model's "WinMultiplier" element; a null value
 * leaves the model unchanged.
 */
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class CurrentMultiplierModelStrategy : AModelStrategy
	{
		public int? CurrentMultiplier {get;set;}
		
		public CurrentMultiplierModelStrategy (){}
		
		public override void processData()
		{
			if(CurrentMultiplier != null)
			{
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<int>("WinMultiplier", (int)CurrentMultiplier);
			}
		}
	}
}
