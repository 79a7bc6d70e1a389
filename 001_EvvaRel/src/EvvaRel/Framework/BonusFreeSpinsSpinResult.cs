/*
 * Reads only the instant free-spin package from a spin's server dictionary, and HasTriggered is
 * true once a package is present. FromDictionary must run first, and GetData returns the object
 * itself.
 */
namespace EvvaRel.Framework
{
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
	using DorveRo.Network;

	public class BonusFreeSpinsSpinResult : SlotsBonusComponent
	{
		public BonusFreeSpinsSpinResult()
		{
		}

		public FreeSpinPackage FreeSpinsTriggerFromAccumulated { get; private set; }

		public FreeSpinPackage FreeSpinsTriggerInstant { get; private set; }

		public override string GetName()
		{
			return "AccumulatedSymbols";
		}

		public override object GetData()
		{
			return this;
		}

		public override bool HasTriggered()
		{
			bool isAwarded = FreeSpinsTriggerFromAccumulated != null || FreeSpinsTriggerInstant != null;

			return isAwarded;
		}

		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			// When the key is missing, the property keeps its previous value. When the key is
			// present, only a single-entry list yields a package, and any other length sets it to
			// null.
			if (dictionary.ContainsKey("FreeSpinsTriggeredInstant"))
			{
				FreeSpinPackage[] freeSpinsTriggerInstant =
					dictionary.GetEnumerable("FreeSpinsTriggeredInstant")
						  .Select(x => new FreeSpinPackage((IDictionary<string, object>)x))
						  .ToArray();
				FreeSpinsTriggerInstant = (freeSpinsTriggerInstant.Length == 1) ? freeSpinsTriggerInstant[0] : null;
			}
		}
	}
}
