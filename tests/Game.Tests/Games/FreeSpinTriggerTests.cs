/*
 * Checks how free-spin trigger results are read from server event JSON. Each test parses a JSON
 * string through Event into a dictionary, then passes it to a result's FromDictionary or to a
 * package constructor, and asserts on what comes out. Choice-based and accumulated results are
 * tested for when HasTriggered holds. Packages are tested for how their spin count is totalled
 * from their own field and their paylines.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using EvvaRel.Framework;
using Xunit;

namespace Game.Tests.Games
{
	public class FreeSpinTriggerTests
	{
		/// <summary>
		/// Uses the Newtonsoft backend and casts with as, so a top-level JSON array or scalar
		/// yields null instead of throwing.
		/// </summary>
		static IDictionary<string, object> Event(string json)
		{
			return JSONWrapper.Deserialize(json, JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>;
		}

		[Fact]
		public void AChoiceTriggerOffersItsChoicesInOrderAndAnInstantPackageAloneIsNoChoice()
		{
			var choice = new ChoiceBasedAccumFreeSpinResult();
			choice.FromDictionary(Event("{\"AccumulatedSymbols\":[],\"FreeSpinChoiceTriggered\":[{\"Choices\":[" +
				"{\"Selection\":\"A\",\"Multiplier\":2,\"SpinCount\":10},{\"Selection\":\"B\",\"Multiplier\":3,\"SpinCount\":10},{\"Selection\":\"C\",\"Multiplier\":4,\"SpinCount\":10}]}]}"));
			var instant = new ChoiceBasedAccumFreeSpinResult();
			instant.FromDictionary(Event("{\"FreeSpinsTriggeredInstant\":[{\"NumFreeSpins\":10,\"RequiredWager\":3000}],\"FreeSpinChoiceTriggered\":[]}"));

			Assert.True(choice.HasTriggered());
			// An empty AccumulatedSymbols array is expected to read as -1, not as 0.
			Assert.Equal(-1, choice.AccumulatedSymbols);
			Assert.Equal(new[] { "A", "B", "C" }, choice.freeSpinChoices.Select(c => c.Selection));
			Assert.Equal(new[] { 2, 3, 4 }, choice.freeSpinChoices.Select(c => c.Multiplier));
			// A result that holds only an instant package and an empty choice list is expected not
			// to count as triggered.
			Assert.False(instant.HasTriggered());
			Assert.Equal(10, instant.FreeSpinsTriggerInstant.NumFreeSpins);
		}

		[Fact]
		public void APackageCountsTheSpinsOfEachPaylineOnTopOfItsOwn()
		{
			var byLine = new FreeSpinPackage(Event("{\"PaylineIndexToNumFreeSpins\":[[0,10],[3,5]],\"RequiredWager\":3000}"));
			var own = new FreeSpinPackage(Event("{\"NumFreeSpins\":10,\"PaylineIndexToNumFreeSpins\":[],\"RequiredWager\":3000}"));

			// With no NumFreeSpins field, the payline pairs [0,10] and [3,5] give 0 + 10 + 5 = 15.
			Assert.Equal(15, byLine.NumFreeSpins);
			// Each payline entry is kept as an [index, spins] pair, so p[0] is the payline index.
			Assert.Equal(new[] { 0, 3 }, byLine.PayLineIndexToNumFreeSpins.Select(p => p[0]));
			Assert.Equal(10, own.NumFreeSpins);
		}

		[Fact]
		public void OnlyASinglePackageTriggersAccumulatedOrInstantFreeSpins()
		{
			var none = new AccumulatedFreeSpinsSpinResult();
			none.FromDictionary(Event("{\"AccumulatedSymbols\":[2],\"FreeSpinsTriggeredFromAccumulated\":[],\"FreeSpinsTriggeredInstant\":[]}"));
			var instant = new AccumulatedFreeSpinsSpinResult();
			instant.FromDictionary(Event("{\"AccumulatedSymbols\":[],\"FreeSpinsTriggeredFromAccumulated\":[],\"FreeSpinsTriggeredInstant\":[{\"NumFreeSpins\":10,\"RequiredWager\":3000}]}"));
			var two = new AccumulatedFreeSpinsSpinResult();
			two.FromDictionary(Event("{\"AccumulatedSymbols\":[],\"FreeSpinsTriggeredFromAccumulated\":[{\"RequiredWager\":1},{\"RequiredWager\":2}],\"FreeSpinsTriggeredInstant\":[]}"));

			Assert.False(none.HasTriggered());
			// A one-element AccumulatedSymbols list reads as its single value, 2, and does not
			// trigger on its own.
			Assert.Equal(2, none.AccumulatedSymbols);
			Assert.True(instant.HasTriggered());
			Assert.Equal(-1, instant.AccumulatedSymbols);
			// Two accumulated packages are expected not to trigger, since exactly one package is
			// needed.
			Assert.False(two.HasTriggered());
		}
	}
}
