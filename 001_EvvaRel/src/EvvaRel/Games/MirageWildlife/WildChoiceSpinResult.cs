/*
 * Bonus component that reads the wild-choice packages from a spin event; it counts as triggered
 * when at least one package is present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.Network;
using DorveRo.Network.Models.Games.MirageWildlife;

namespace EvvaRel.Games.MirageWildlife
{
	public class WildChoiceSpinResult : SlotsBonusComponent
	{

		[JsonProperty]
		public FreeSpinPackageDTO[] ChoiceTriggered { get; private set; }

		public override string GetName()
		{
			return "WildChoiceSpinResult";
		}

		public override object GetData()
		{
			return this;
		}

		public override bool HasTriggered()
		{
			return ChoiceTriggered != null && ChoiceTriggered.Length > 0;
		}

		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			// A null value serializes to the text "null", which deserializes back to a null array,
			// so HasTriggered stays false.
			string s = JsonConvert.SerializeObject(dictionary.GetEnumerable("ChoiceTriggered"));
			if (string.IsNullOrEmpty(s))
			{
				return;
			}
			else
			{
				ChoiceTriggered = JsonConvert.DeserializeObject<FreeSpinPackageDTO[]>(s);
			}
		}
	}
}
