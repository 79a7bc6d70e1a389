using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Framework;
using EvvaRel.Games.Garvetra.Common;
using UnityEngine;

namespace EvvaRel.Games.Garvetra.LotusLand
{
	/// <summary>
	/// The shared five-of-a-kind check on this game's three even rows, with the jewel as wild.
	/// </summary>
	public class LotusLandFiveOfAKindCelebration : GarvetraFiveOfAKindCelebration
	{
		private const string WILDCARD = "JEWEL";

		public LotusLandFiveOfAKindCelebration(ISpinResult mostRecentResult, GameObject fxPrefab, IList<string> validSymbols, IList<string> symbolsAtIndexPosition, SlotReel[] slotReels)
			: base(mostRecentResult, fxPrefab, validSymbols, symbolsAtIndexPosition, slotReels, WILDCARD)
		{
		}
	}
}
