/*
 * Parses a pick-claim response that may carry a free spin package: FromJson expects the parsed
 * JSON as a string-keyed dictionary and builds FreeSpinPackage from its nested dictionary, leaving
 * it null when the key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;

namespace GameEngine2
{
	// Will parse the default data from action Pick.
	// Symbol -> NONE
	// FreeSpin -> Simple Free Spins
	public class SymbolOrFreeSpinPickClaimFreeSpinsDTO : IJsonParser
	{
		#region [Data]
		[JsonProperty]
		public FreeSpinPackage FreeSpinPackage;
		#endregion

		#region [Parser]
		void FromDictionary(IDictionary<string, object> dictionary)
		{
			if (dictionary.ContainsKey("FreeSpinPackage"))
			{
				FreeSpinPackage = new FreeSpinPackage((IDictionary<string,object>)dictionary["FreeSpinPackage"]);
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
