/*
 * Turns the "ShaqSpinsTriggered" list in a spin's event dictionary into ShaqSpinPackageDTO values
 * and keeps one only when exactly one arrived. HasTriggered then reports whether FromDictionary
 * stored a package, and GetData returns the component itself.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;
using DorveRo.Network.Models.Games.CaddyShaq;

namespace EvvaRel.Games.CaddyShaq
{
	/// <summary>
	/// Reads a Shaq-spin award from a spin's events; like instant free spins, only a single
	/// package counts as a trigger.
	/// </summary>
	public class ShaqSpinsSpinResult : SlotsBonusComponent
	{
		public ShaqSpinPackageDTO ShaqSpinsTriggerInstant { get; private set; }

		public override string GetName()
		{
			return "ShaqSpins";
		}

		public override object GetData()
		{
			return this;
		}

		public override bool HasTriggered()
		{
			return ShaqSpinsTriggerInstant != null;
		}

		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			// Without the key the method returns before touching ShaqSpinsTriggerInstant, so
			// whatever it held before stays.
			if (!dictionary.ContainsKey("ShaqSpinsTriggered"))
			{
				return;
			}

			ShaqSpinPackageDTO[] packages = dictionary.GetEnumerable("ShaqSpinsTriggered").Select(entry => ToPackage(entry.AsObjectDictionary())).ToArray();
			// No packages and several packages both leave null, so HasTriggered is false; a single
			// package becomes the trigger.
			ShaqSpinsTriggerInstant = packages.Length == 1 ? packages[0] : null;
		}

		private static ShaqSpinPackageDTO ToPackage(IDictionary<string, object> package)
		{
			// A package without SampleCompliantFreeSpinWagers gets an empty array, never null.
			return new ShaqSpinPackageDTO
			{
				TriggeringReelIndex = package.GetInt("TriggeringReelIndex"),
				SampleCompliantFreeSpinWagers = package.ContainsKey("SampleCompliantFreeSpinWagers") ? package.GetEnumerable("SampleCompliantFreeSpinWagers").Select(x => x.AsLong()).ToArray() : new long[0],
				FromFreeSpins = package.GetBool("FromFreeSpins"),
				NumShaqSpins = package.GetInt("NumShaqSpins"),
				RequiredWager = package.GetLong("RequiredWager")
			};
		}
	}
}
