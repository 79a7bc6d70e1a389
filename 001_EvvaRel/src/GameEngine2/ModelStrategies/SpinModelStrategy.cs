using System;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Carries the scripted reel stops and symbol grids for one spin, along with its total payout.
	/// </summary>
	public class SpinModelStrategy : AModelStrategy
	{
		//A List indexed by Reel containing the scripted reel that it lands on
		public int[] ReelIndex {get;set;}
		
		//A Two Dimensional Array Indexed by reel, containg an array of indices representing symbols
		public int[][] ReelsBySymbolIndex {get;set;}
		
		//A Two Dimensional Array Indexed by reel, containg an array of indices representing symbols
		public int[][] SpinResultPaddingBefore {get;set;}
		
		//A Two Dimensional Array Indexed by reel, containg an array of indices representing symbols
		public int[][] SpinResultPaddingAfter {get;set;}
		
		//A Two Dimensional Array Indexed by reel, containg an array of indices representing symbols
		public int[][] FinalReelsBySymbolIndex {get;set;}
		
		//Total Payout for the spin
		public Int64? TotalPayout {get;set;}
		
		public SpinModelStrategy (){}
		
		public override void processData()
		{
			// A supplied payout overwrites the model total; when none is supplied the total
			// already in the model is read back, defaulting to 0.
			if(TotalPayout != null)
			{
				GE2GameManager.GetInstance().GameModel.writableModel.SetTypedElement<Int64>("TotalPayout", TotalPayout.Value);
			}
			else
			{
				TotalPayout = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<Int64>("TotalPayout", (Int64) 0);
			}
		}
	}
}
