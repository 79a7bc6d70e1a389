/*
 * Adds the payline win amounts from PLW onto the model's running "TotalPayout".
 */
using System;
using GameEngine2;
using static GameEngine2.GameEvents;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class PaylineModelStrategy : AModelStrategy
	{
		public Int64[] PLW {get;set;}
		
		public PaylineModelStrategy () {}
		
		public override void processData()
		{
			//Get the current payout
			Int64 totalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<Int64>("TotalPayout", (Int64) 0);
			
			//Add the Payout
			for(int i = 1; i < PLW.Length; i+=3)
			{
				// PLW is read in groups of three and the second value of each group is added: for
				// {4,50,7,2,20,9} the total grows by 50 + 20 = 70.
				totalPayout += PLW[i];
			}

			//Set the Payout Value
			GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<Int64>("TotalPayout", totalPayout);
		}
	}
}
