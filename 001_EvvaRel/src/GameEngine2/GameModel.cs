using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2
{
	/// <summary>
	/// The reel padding part of the game model (the rest is in 002_DorveRo's GameModel.cs).
	/// </summary>
	public partial class GameModel {
		// Mininum number of Arrays of symbols indexes expected in the Spin Result Padding Before list
		public int MininumSpinResultPaddingBeforeCount = 1;

		// Mininum number of Arrays of symbols indexes expected in the Spin Result Padding After list
		public int MininumSpinResultPaddingAfterCount = 2;

		//gets the padding for the reel bulldozer layout before the actual result symbols
		public int[][] GetSpinResultPaddingBefore(string activeReelStrip)
		{
			SpinModelStrategy spinStrategy = ComponentModel.getModel<SpinModelStrategy>(String.Empty, String.Empty, true);
			SpinMetaDataModelStrategy metaDataStrategy = ComponentModel.getModel<SpinMetaDataModelStrategy>(String.Empty, String.Empty, true);

			// The reel count comes from the result grid; the strip returned below must contain at
			// least that many reels.
			int[][] symbolIndexes = spinStrategy.ReelsBySymbolIndex;

			int[][] spinResultPaddingBefore = spinStrategy.SpinResultPaddingBefore;
			
			// The padding array is filled in place, so the strategy's own array is changed as well
			// as returned.
			if (spinResultPaddingBefore == null)
			{
				spinResultPaddingBefore = new int[symbolIndexes.Length][];
			}
			
			List<List<string>> reelByStripIndex = GE2GameManager.GetInstance().getCurrentStage().MetaData.ReelStrips.GetStrip(activeReelStrip);
			
			int reelIndex;
			
			for (reelIndex = 0; reelIndex < symbolIndexes.Length; reelIndex++)
			{   
				List<string> reelSymbolNames = reelByStripIndex[reelIndex];
				List<int> resultPaddingBefore;
				
				//ready to process
				if (spinResultPaddingBefore[reelIndex] != null)
				{
					resultPaddingBefore = spinResultPaddingBefore[reelIndex].ToList<int>();
				}
				else
				{
					resultPaddingBefore = new List<int>();
				}
				
				
				// Tops each reel up to MininumSpinResultPaddingBeforeCount, inserting at the
				// front; with 0 server entries and a minimum of 1, one random symbol is added.
				// Longer server lists are kept as they are.
				for (int i = resultPaddingBefore.Count; i < MininumSpinResultPaddingBeforeCount; i++)
				{
					//pull out a random
					int symbolNameIndex = UnityEngine.Random.Range(0, reelSymbolNames.Count);
					// Converts the strip symbol name into its global symbol index; a name that is
					// not in SymbolsAtIndexPosition gives -1.
					resultPaddingBefore.Insert(0, metaDataStrategy.SymbolsAtIndexPosition.IndexOf(reelSymbolNames[symbolNameIndex]));
				}
				
				spinResultPaddingBefore[reelIndex] = resultPaddingBefore.ToArray();
				
			}
			return spinResultPaddingBefore;
		}
		
		//gets the padding for the reel bulldozer layout after the actual result symbols
		public int[][] GetSpinResultPaddingAfter(string activeReelStrip)
		{
			SpinModelStrategy spinStrategy = ComponentModel.getModel<SpinModelStrategy>(String.Empty, String.Empty, true);
			SpinMetaDataModelStrategy metaDataStrategy = ComponentModel.getModel<SpinMetaDataModelStrategy>(String.Empty, String.Empty, true);

			int[][] symbolIndexes = spinStrategy.ReelsBySymbolIndex;

			int[][] spinResultPaddingAfter = spinStrategy.SpinResultPaddingAfter;
			
			if (spinResultPaddingAfter == null)
			{
				spinResultPaddingAfter = new int[symbolIndexes.Length][];
			}
			
			List<List<string>> reelByStripIndex = GE2GameManager.GetInstance().getCurrentStage().MetaData.ReelStrips.GetStrip(activeReelStrip);
			
			int reelIndex;
			
			for (reelIndex = 0; reelIndex < symbolIndexes.Length; reelIndex++)
			{   
				List<string> reelSymbolNames = reelByStripIndex[reelIndex];
				List<int> resultPaddingAfter;
				
				//ready to process
				if (spinResultPaddingAfter[reelIndex] != null)
				{
					resultPaddingAfter = spinResultPaddingAfter[reelIndex].ToList<int>();
				}
				else
				{
					resultPaddingAfter = new List<int>();
				}
				
				
				// Same as before-padding, but entries are appended; with the default minimum of 2
				// and one server entry, one random symbol is added.
				for (int i = resultPaddingAfter.Count; i < MininumSpinResultPaddingAfterCount; i++)
				{
					//pull out a random
					int symbolNameIndex = UnityEngine.Random.Range(0, reelSymbolNames.Count);
					resultPaddingAfter.Add(metaDataStrategy.SymbolsAtIndexPosition.IndexOf(reelSymbolNames[symbolNameIndex]));
				}
				
				spinResultPaddingAfter[reelIndex] = resultPaddingAfter.ToArray();
				
			}
			return spinResultPaddingAfter;
		}
	}
}
