/*
 * Builds DiceBonusState two ways: directly from a DTO, and from a spin event made by serializing
 * that DTO with Newtonsoft and parsing it back. Both must give the same totals.
 */
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Evmelor2;
using EvvaRel.Games.EvmelorTwo;
using Newtonsoft.Json;
using Xunit;

namespace Game.Tests.Games
{
	public class EvmelorTwoDiceBonusTests
	{
		[Fact]
		public void TheDiceBonusAddsUpItsPastThrowsFromTheStateOrTheSpin()
		{
			// Loads the slots configuration before any spin event is parsed, as the other bonus
			// tests do.
			ConfigManager.Get<SlotsConfig>();
			var inPlay = new DiceGameInPlayDTO
			{
				WagerBasis = 50,
				MoneyLeft = 900,
				PossibleCompletionBonus = new long[] { 2000 },
				PastThrows = new[]
				{
					new DiceGameInPlayDTO.Throw { DiceA = 1, DiceB = 2, PayHere = 100, AddMultiplier = true },
					new DiceGameInPlayDTO.Throw { DiceA = 3, DiceB = 3, PayHere = 40 },
					new DiceGameInPlayDTO.Throw { DiceA = 6, DiceB = 5, PayHere = 60, AddMultiplier = true }
				},
				FutureThrows = new[] { new DiceGameInPlayDTO.Throw { DiceA = 2, DiceB = 4 } }
			};
			var fromState = new DiceBonusState(inPlay);
			var fromSpin = new DiceBonusState(null);
			// The spin path reads the same fields from a dictionary, so both states must match
			// field for field.
			fromSpin.Update(JSONWrapper.Deserialize(JsonConvert.SerializeObject(inPlay), JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>);

			foreach (var state in new[] { fromState, fromSpin })
			{
				// 200 is the sum of the past PayHere values, 100 + 40 + 60. The multiplier of 3 is
				// expected from throws where two set AddMultiplier.
				Assert.Equal(200, state.totalWin);
				Assert.Equal(3, state.lastMultiplier);
				Assert.Equal(2000, state.possibleCompletionBonus);
				Assert.Equal(900, state.moneyLeft);
				// Future throws are kept as given, and only one is queued.
				Assert.Single(state.futureThrows);
			}
			Assert.Equal("Evmelor2_DiceBonus", fromSpin.Type);
		}
	}
}
