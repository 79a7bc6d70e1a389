/*
 * Holds one free-spin option offered to the player: a selection string with its multiplier and
 * spin count, read from a server dictionary by the constructor and serialized back through its
 * JSON properties.
 */
namespace EvvaRel.Framework
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using DorveRo.Network;

	public class FreeSpinChoice
	{
		public FreeSpinChoice(IDictionary<string, object> dictionary)
		{
			Selection = dictionary.GetString("Selection");
			Multiplier = dictionary.GetInt("Multiplier");
			SpinCount = dictionary.GetInt("SpinCount");
		}

		[JsonProperty]
		public string Selection { get; private set; }

		[JsonProperty]
		public int Multiplier { get; private set; }

		[JsonProperty]
		public int SpinCount { get; private set; }
	}
}
