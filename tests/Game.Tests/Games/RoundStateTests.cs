/*
 * Checks round states that take their data from the server. The Atw hidden-object state is updated
 * by a triggering spin. The CrystalPlanet dig component and dig state are read from mid-game JSON.
 * The CrystalPlanet state must keep its sector bonus through a free spin that reports none. DTOs
 * go through Read so the states see the dictionary shape that network data has. Each test loads
 * SlotsConfig through ConfigManager before building a state. The EngineLoop collection keeps these
 * tests from running in parallel with the others in that collection.
 */
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Atw;
using DorveRo.Network.Models.Games.CrystalPlanet;
using EvvaRel.Games.Atw;
using EvvaRel.Games.CrystalPlanet;
using Newtonsoft.Json;
using Xunit;
using CrystalPlanetState = DorveRo.Network.Models.Games.CrystalPlanet.GameStateDTO;

namespace Game.Tests.Games
{
	[Collection("EngineLoop")]
	public class RoundStateTests
	{
		/// <summary>
		/// Round-trips a DTO through JSON so the code under test receives the untyped dictionary
		/// form, not the typed object.
		/// </summary>
		static IDictionary<string, object> Read(object dto)
		{
			return JSONWrapper.Deserialize(JsonConvert.SerializeObject(dto), JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>;
		}

		[Fact]
		public void TheHiddenObjectGameTakesItsStopAndDaysFromTheSpinThatTriggersIt()
		{
			ConfigManager.Get<SlotsConfig>();
			var state = new HogBonusState(new HiddenObjectGameInPlayDTO { LocationName = "Africa", DaysRemaining = 80, FoundItems = new int[0] });

			// Every field from the spin is expected to replace the one given at construction,
			// including the fractional days value 41.5.
			state.Update(Read(new HiddenObjectGameInPlayDTO { LocationName = "Japan", ItemCount = 6, DaysRemaining = 41.5m, FoundItems = new[] { 2, 5 } }));

			Assert.Equal("Japan", state.LocationName);
			Assert.Equal(6, state.ItemCount);
			Assert.Equal(41.5m, state.DaysRemaining);
			Assert.Equal(new[] { 2, 5 }, state.FoundItems);
			// Type is expected to be the fixed Atw_HogBonus name whatever the location is.
			Assert.Equal("Atw_HogBonus", state.Type);
		}

		[Fact]
		public void ADigIsInProgressOnlyOnceItsPlanetIsChosen()
		{
			ConfigManager.Get<SlotsConfig>();
			var dig = new DigGameBonusDTO
			{
				Futures = new[] { new DigGameBonusDTO.FEntry { Chips = new long[0], Crystal = new[] { "Crystal3" }, Cry = new[] { new DigGameBonusDTO.CrystalEntry { Name = "Crystal3", FS = 3 } } } },
				Priors = new DigGameBonusDTO.PEntry[0],
				MoneyLeft = 1500
			};
			// The second argument is a callback taking a name and data; these tests pass one that
			// does nothing.
			var offered = new DigBonusInProgressComponent("CrystalPlanet", (name, data) => { });
			offered.FromDictionary(Read(new CrystalPlanetState { MidGame = new[] { new MidGameStateDTO { InBonus = new[] { new MidGameBonusStateDTO { PossiblePlanetChoices = new[] { new[] { 1, 3, 4 } }, OnPlanetChosen = new PlanetChosenStateDTO[0] } } } } }));
			var chosen = new DigBonusInProgressComponent("CrystalPlanet", (name, data) => { });
			chosen.FromDictionary(Read(new CrystalPlanetState { MidGame = new[] { new MidGameStateDTO { InBonus = new[] { new MidGameBonusStateDTO { OnPlanetChosen = new[] { new PlanetChosenStateDTO { PlanetID = 3, DigBonusInProgress = new[] { dig } } } } } } } }));
			var state = new DigBonusState(null);
			// The state is built from null and filled only from the component's GetData
			// dictionary, so this checks the data the component hands on.
			state.Update((IDictionary<string, object>)chosen.GetData());

			// Offered planet choices without an OnPlanetChosen entry do not trigger; one chosen
			// planet carrying a dig does.
			Assert.False(offered.HasTriggered());
			Assert.True(chosen.HasTriggered());
			Assert.Equal("CrystalPlanet_DigBonus", chosen.GetName());
			Assert.Equal(3, state.OnPlanetChosenData.PlanetID);
			Assert.Equal(1500, state.OnPlanetChosenData.DigBonusInProgress[0].MoneyLeft);
			Assert.Equal(3, state.OnPlanetChosenData.DigBonusInProgress[0].Futures[0].Cry[0].FS);
		}

		[Fact]
		public void AFreeSpinWithNoSectorBonusKeepsTheOneBefore()
		{
			ConfigManager.Get<SlotsConfig>();
			// The scene's managers, which a spin's result reports its jackpot part to.
			(UnityEngine.GameObject.Find("/Managers") ?? new UnityEngine.GameObject("Managers")).AddComponent<SlotsMetaControllers>();
			UnityEngine.EngineLoop.RunFrames(1);
			var before = new SectorBonusDTO { SectorMultiplier = 2 };
			var state = new EvvaRel.Games.CrystalPlanet.State(new CrystalPlanetState { MidGame = new MidGameStateDTO[0] });
			state.SectorBonus = before;

			// An empty SectorBonusTriggered array with no payline wins is the no-bonus case.
			state.ApplySpinResult(new EvvaRel.Games.CrystalPlanet.SpinResult(new ReelSpinDTO<ReelSpinEventDTO_Free> { PLW = new long[0], ReelSpinEvents = new[] { new ReelSpinEventDTO_Free { SectorBonusTriggered = new SectorBonusDTO[0] } } }));

			// Assert.Same requires the very object set before, not an equal copy.
			Assert.Same(before, state.SectorBonus);
		}
	}
}
