/*
 * Parses one spin's accumulated-symbol result from a server dictionary into a symbol count and up
 * to two free-spin packages: one triggered by the accumulated total and one triggered instantly.
 * FromDictionary must run before the properties mean anything. HasTriggered then reports whether
 * either package arrived, and GetData hands back the object itself for the slots framework to
 * read.
 */
namespace EvvaRel.Framework
{
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
	using DorveRo.Network;

	public class AccumulatedFreeSpinsSpinResult : SlotsBonusComponent
	{
		public AccumulatedFreeSpinsSpinResult()
		{
		}

		[JsonProperty]
		public int AccumulatedSymbols { get; private set; }

		[JsonProperty]
		public FreeSpinPackage FreeSpinsTriggerFromAccumulated { get; private set; }

		[JsonProperty]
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
			int[] accumulatedSymbols = dictionary.GetEnumerable("AccumulatedSymbols").Select(x => x.AsInt()).ToArray();
			// Each list counts only when it holds exactly one entry. A one-element list such as
			// [4] gives 4, while an empty or longer list gives -1 for the count or null for a
			// package.
			AccumulatedSymbols = (accumulatedSymbols.Length == 1) ? accumulatedSymbols[0] : -1;

			FreeSpinPackage[] freeSpinsTriggerFromAccumulated =
				dictionary.GetEnumerable("FreeSpinsTriggeredFromAccumulated")
						  .Select(x => new FreeSpinPackage((IDictionary<string, object>)x))
						  .ToArray();
			FreeSpinsTriggerFromAccumulated = (freeSpinsTriggerFromAccumulated.Length == 1) ? freeSpinsTriggerFromAccumulated[0] : null;

			FreeSpinPackage[] freeSpinsTriggerInstant =
				dictionary.GetEnumerable("FreeSpinsTriggeredInstant")
						  .Select(x => new FreeSpinPackage((IDictionary<string, object>)x))
						  .ToArray();
			FreeSpinsTriggerInstant = (freeSpinsTriggerInstant.Length == 1) ? freeSpinsTriggerInstant[0] : null;
		}
	}
}
