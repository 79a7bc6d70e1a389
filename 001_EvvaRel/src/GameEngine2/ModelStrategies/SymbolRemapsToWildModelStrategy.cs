using System;
using System.Collections.Generic;
using GameEngine2.Strategies;

namespace GameEngine2.ModelStrategies
{
	//Remaps Symbols into being wild by symbolID or a group remap by symbol ID list
	//We need to seperate out the field for a single wild symbol vs a list of wild symbols, because they can coexist
	internal class SymbolRemapsToWildModelStrategy : AModelStrategy
	{
		/// <summary>
		/// A single symbol ID to remap to the wild index.
		/// </summary>
		public int? SymbolIDAsWild {get;set;} //Always on a pat table as reference, this just changes the behavior of symbols returned from that table
		
		public int[] CurrentSymbolsAsWild {get;set;} //Always on a paytable as reference, this just symbols across the slate are wild at all times
		
		public override void processData()
		{
			//we only need to actually process the strategy if we got data for it
			if(SymbolIDAsWild != null || CurrentSymbolsAsWild != null)
			{
				//we need special symbol indexes
				SpinMetaDataModelStrategy symbolNames = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>(string.Empty, string.Empty, true);
				// Symbol names are compared case-insensitively against "wild"; the first match
				// gives its index.
				IList<string> stringSymbols = symbolNames.SymbolsAtIndexPosition;
				
				//iterage over Param table symbols to search for the index of "wild". We use the Param Table becuase Paytable indces change across striane
				int wildIndex = -1;
				for(wildIndex = 0; wildIndex < stringSymbols.Count; wildIndex++)
				{
					if(stringSymbols[wildIndex].ToLower() == "wild") 
					{
						break;
					}
				}
				
				// The loop runs off the end when no name matches, and the index is then set back
				// to -1 so no remap is added.
				if(wildIndex == stringSymbols.Count)
				{
					wildIndex = -1;
				}
				
				//create or reuse an existing remap object
				Dictionary<int, int> symbolRemap = GE2GameManager.GetInstance().GameModel.writableModel.GetElement("SymbolRemaps") as Dictionary<int, int>;
				
				// Remaps persist in the model between calls; a new dictionary is created only when
				// none is stored yet.
				if(symbolRemap == null)
				{
					symbolRemap = new Dictionary<int, int>();
				}
				
				//Process the singleSymbol wild
				//In a scenario where ther has been a previous remap in this sprint, we just update the old remap to point to the new location
				if(SymbolIDAsWild != null && wildIndex != -1)
				{
					//Updates an existing key or adds a new key value pair
					symbolRemap[(int)SymbolIDAsWild] = wildIndex;
				}
				
				//Process the mulitple symbols as wild,
				//We want to do a similar proccess here, where we check for a remap, and if it exists, we just update the location
				if(CurrentSymbolsAsWild != null)
				{
					// Each symbol is handled in array order; one already present is updated and
					// the remaining symbols are still processed.
					foreach(int symbol in CurrentSymbolsAsWild)
					{
						if(wildIndex != -1)
		        		{
							//Updates an existing key or adds a new key value pair
							symbolRemap[symbol] = wildIndex;
						}
					}
				}
				
				// Stored back even when the dictionary was reused, so a newly created dictionary
				// also reaches the model.
				GE2GameManager.GetInstance().GameModel.writableModel.SetElement("SymbolRemaps", symbolRemap);
			}
		}
	}
}
