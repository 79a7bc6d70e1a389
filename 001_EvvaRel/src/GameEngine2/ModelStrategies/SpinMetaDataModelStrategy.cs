/*
 * Publishes the symbol names by index and the valid payline wagers into the writable model.
 */
using System;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	public class SpinMetaDataModelStrategy : AModelStrategy
	{
		public IList<string> SymbolsAtIndexPosition {get;set;}
		
		/// <summary>
		/// processData never writes this to the model; it is only held here.
		/// </summary>
		public CelebrationThreshHolds WinCelebrationThresholds {get;set;}
		
		public Int64[] ValidPaylineWagers {get;set;}	
		
		public SpinMetaDataModelStrategy ()
		{}
		
		public override void processData()
		{
			GE2GameManager.GetInstance().GameModel.writableModel.SetElement("SymbolsAtIndexPosition", SymbolsAtIndexPosition);
			GE2GameManager.GetInstance().GameModel.writableModel.SetElement("ValidPaylineWagers", ValidPaylineWagers);
		}
	}
}
