/*
 * Parses a claim response holding a free spin package and a symbol id to turn wild. When
 * SymbolIDAsWild is present it finds the first symbol named "wild", in any case, in the spin
 * metadata model reached through the game manager singleton, and records one remap pair. If no
 * wild symbol exists, SymbolRemaps stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using GameEngine2.ModelStrategies;

namespace GameEngine2
{
	// Will parse the default data from action Claim.
	// Symbol -> NONE
	// FreeSpin -> Off Paid Spins
	public class SymbolOrFreeSpinPickClaimOffPaidDTO : IJsonParser
	{
		#region [Data]
		[JsonProperty]
		public FreeSpinPackage FreeSpinPackage;

		[JsonProperty]
		public int SymbolIDAsWild;
		#endregion

		#region [Properties]
		public int[][] SymbolRemaps { get; private set; }
		#endregion
		
		#region [Parser]
		void FromDictionary(IDictionary<string, object> dictionary)
		{
			if (dictionary.ContainsKey("FreeSpinPackage"))
			{
				FreeSpinPackage = new FreeSpinPackage((IDictionary<string,object>)dictionary["FreeSpinPackage"]);
			}
			if (dictionary.ContainsKey("SymbolIDAsWild"))
			{
				SymbolIDAsWild = dictionary.GetInt("SymbolIDAsWild");
				SpinMetaDataModelStrategy smms = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>();
				IList<string> symbols = smms.SymbolsAtIndexPosition;
				int wildIndex = -1;
				// Example: symbols ["Seven", "Bar", "WILD"] with SymbolIDAsWild 4 stop at index 2
				// and give SymbolRemaps [[4, 2]]; with no match the loop ends at Count, which is
				// then turned into -1.
				for (wildIndex = 0; wildIndex < symbols.Count; ++wildIndex)
				{
					if (symbols[wildIndex].ToLower() == "wild")
						break;
				}
				if (wildIndex == symbols.Count)
					wildIndex = -1;
				if (wildIndex != -1)
				{
					SymbolRemaps = new int[1][];
					SymbolRemaps[0] = new int[]{ SymbolIDAsWild, wildIndex };
				}
			}
		}
		#endregion
		
		#region [IJsonParser impl.s]
		public void FromJson(object parsedJson)
		{
			FromDictionary(parsedJson as IDictionary<string, object>);
		}
		#endregion
	}
}
