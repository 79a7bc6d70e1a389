/*
 * Parses a claim response naming a symbol id to turn wild and builds a one-entry remap pairing
 * that id with the index of the first symbol named "wild", in any case, in the current spin
 * metadata. The spin metadata model must already be available through the game manager singleton
 * when parsing runs.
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
	// Symbol -> Wilds Symbol
	// FreeSpin -> NONE
	public class SymbolOrFreeSpinPickClaimSymbolAsWildDTO : IJsonParser
	{
		#region [Data]
		[JsonProperty]
		public int SymbolIDAsWild;
		#endregion

		#region [Properties]
		public int[][] SymbolRemaps { get; private set; }
		#endregion
		
		#region [Parser]
		void FromDictionary(IDictionary<string, object> dictionary)
		{
			if (dictionary.ContainsKey("SymbolIDAsWild"))
			{
				SymbolIDAsWild = dictionary.GetInt("SymbolIDAsWild");

				SpinMetaDataModelStrategy smms = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>();
				IList<string> symbols = smms.SymbolsAtIndexPosition;
				int wildIndex = -1;
				for (wildIndex = 0; wildIndex < symbols.Count; ++wildIndex)
				{
					if (symbols[wildIndex].ToLower() == "wild")
						break;
				}
				// The loop leaves wildIndex equal to Count when no symbol matches, so that case
				// becomes -1 and SymbolRemaps stays null.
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
