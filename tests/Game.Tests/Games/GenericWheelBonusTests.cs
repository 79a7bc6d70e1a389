/*
 * Checks that two wheel bonus states end up the same. One is built from a saved MonsterManiacs
 * wheel entry. The other is built from null and then updated with that entry serialized as spin
 * JSON. Both are compared on wheel index, stage indices, slice lists and money.
 */
using System.Collections.Generic;
using DorveRo.Network;
using EvvaRel.Games.Generic;
using Newtonsoft.Json;
using Xunit;
using MonsterWheel = DorveRo.Network.Models.Games.MonsterManiacs.WheelMiniGameEntryDTO;

namespace Game.Tests.Games
{
	public class GenericWheelBonusTests
	{
		[Fact]
		public void AStagedWheelResumesAfterTheStagesShownFromTheStateOrTheSpin()
		{
			// The chip wheel is marked shown and the multiplier wheel is not, which is why the
			// expected resume index is 1, the wheel after the shown one.
			var entry = new MonsterWheel
			{
				MoneyLeft = 2500m,
				ChipWheelSlices = new[] { 100m, 250m, 500m },
				MultiplierWheelSlices = new[] { 2m, 3m },
				ChipWheel = new MonsterWheel.Entry { SI = 2, SH = true },
				MultWheel = new MonsterWheel.Entry { SI = 1, SH = false }
			};
			var fromState = new WheelBonusState(entry, "MonsterManiacs_WheelBonus");
			var fromSpin = new WheelBonusState((MonsterWheel)null, "MonsterManiacs_WheelBonus");
			fromSpin.Update(JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>);

			foreach (var state in new[] { fromState, fromSpin })
			{
				Assert.Equal(1, state.WheelIndex);
				Assert.Equal(new[] { 2, 1 }, state.IndexList);
				// Each decimal chip slice becomes a one-element int list, and the decimal
				// MoneyLeft 2500 becomes the int 2500.
				Assert.Equal(new[] { new[] { 100 }, new[] { 250 }, new[] { 500 } }, state.WheelList[0]);
				Assert.Equal(2500, state.MoneyLeft);
			}
		}
	}
}
