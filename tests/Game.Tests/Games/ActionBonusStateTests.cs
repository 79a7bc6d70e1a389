/*
 * Feeds JSON spin events into Panda's and Glee's bonus states and checks how server drops become
 * waves. Event loads the slots configuration, then parses with Json.NET into the dictionary that
 * Update reads.
 */
using System.Collections.Generic;
using DorveRo.Network;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>The trigger states Panda's missile and Glee's swipe rounds start from (their BonusModelUpdater's Update, from the spin's event).</summary>
	public class ActionBonusStateTests
	{
		static IDictionary<string, object> Event(string json)
		{
			// The game's configuration names the bonus types, as the scene's SlotsConfigManager gives it.
			ConfigManager.Get<SlotsConfig>();
			return (IDictionary<string, object>)JSONWrapper.Deserialize(json, JSONWrapper.JSONLibrary.Json_NET);
		}

		[Fact]
		public void PandasWavesTakeEachDropsFirstBombAnEmptyDropIsAFreezeAndHandlingClearsThem()
		{
			// In the first drop, only the first pair [2,750] is read, giving Type 2 and Credits
			// 750, and [0,1] is ignored. The empty second drop becomes Type 3 with Credits -1.
			// ConsolationRemaining comes from 4000, not from the original 6000.
			var trigger = Event("{\"FutureWaves\":[{\"Drops\":[[[2,750],[0,1]],[]],\"Marked\":[]}],\"ConsolationOriginal\":6000,\"ConsolationRemaining\":4000,\"MoneyRemaining\":750}");
			var state = new EvvaRel.Games.Panda.MissileBonusState(null);
			state.Update(trigger);

			Assert.Equal(2, state.Waves[0][0].Type);
			Assert.Equal(750, state.Waves[0][0].Credits);
			Assert.Equal(3, state.Waves[0][1].Type);
			Assert.Equal(-1, state.Waves[0][1].Credits);
			Assert.Equal(4000, state.ConsolationRemaining);
			// Marking the state handled drops its waves, so a later Update starts from none.
			state.hasBeenHandled();
			Assert.Null(state.Waves);
		}

		[Fact]
		public void GleesWavesNameTheirProjectilesAndTheFullWinIsIndexedBySurvivors()
		{
			// Drop names map to numbers: Watermelon to 1 and Tomato to 0. Each drop's Consolation
			// comes from ConsolationAfterPresentation, and the maximum is the first entry of its
			// list.
			var trigger = Event("{\"ActNumber\":2,\"Futures\":[{\"Drops\":[{\"Type\":\"Watermelon\",\"Chips\":1500,\"ConsolationAfterPresentation\":3000},{\"Type\":\"Tomato\",\"Chips\":750,\"ConsolationAfterPresentation\":0}]}],"
				+ "\"ConsolationRemainingMax\":[3000],\"UnclaimedFullWinMusketeersRemainingToWinAmount\":[{\"1\":6000,\"2\":12000,\"3\":24000}]}");
			var state = new EvvaRel.Games.Glee.SwipeBonusState(null);
			state.Update(trigger);

			Assert.Equal(2, state.ActNumber);
			Assert.Equal(new[] { 1, 0 }, new[] { state.Waves[0][0].Type, state.Waves[0][1].Type });
			Assert.Equal(3000, state.Waves[0][0].Consolation);
			Assert.Equal(3000, state.ConsolationRemainingMax);
			// The map keyed "1" to "3" becomes an array indexed by survivor count, with 0 filling
			// index 0.
			Assert.Equal(new[] { 0, 6000, 12000, 24000 }, state.UnclaimedFullWinMusketeersRemainingToWinAmount);
		}
	}
}
