/*
 * Restores a wheel bonus still in play from a server dictionary, keeping the first state entry so
 * HasTriggered and GetData can report it. The state comes from WheelBonusInProgress when that key
 * is present, and otherwise from the WheelGameInPlay list inside the first MidGame entry.
 */
namespace EvvaRel.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using DorveRo.Network;

	public class WheelBonusInProgressComponent : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent
	{
		private IDictionary<string, object> bonusState;

		public WheelBonusInProgressComponent(string gameName, Action<string, IDictionary<string, object>> activateAndInitBonus)
			: base(gameName, activateAndInitBonus)
		{
		}

		public override string GetName()
		{
			return ConfigManager.Config.GetGameName(GameName, CommonConfig.CommonGameTypes.WheelBonus);
		}

		public override object GetData()
		{
			return bonusState;
		}

		public override bool HasTriggered()
		{
			return bonusState != null;
		}

		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			object[] states;
			// With neither key, or with an empty MidGame list, the method returns and any earlier
			// state stays as it was.
			if (dictionary.ContainsKey("WheelBonusInProgress"))
			{
				states = dictionary.GetEnumerable("WheelBonusInProgress").ToArray();
			}
			else if (dictionary.ContainsKey("MidGame"))
			{
				// An empty or null "MidGame" list returns early, because First() would throw on it.
				var midGame = dictionary.GetEnumerable("MidGame");
				if (midGame != null && midGame.Count() > 0)
				{
					states = midGame.First().AsObjectDictionary().GetEnumerable("WheelGameInPlay").ToArray();
				}
				else
				{
					return;
				}
			}
			else
			{
				return;
			}

			// Only the first entry is kept, and no activation callback is made here.
			if (states.Length > 0)
			{
				bonusState = states[0].AsObjectDictionary();
			}
		}
	}
}
