using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveRo.Meta.Gamble;
using DorveRo.Network;
using DorveRo.Network.Models;
using GameEngine2;
using GameEngine2.ModelStrategies;
using GameEngine2.Strategies;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests.GameEngine2
{
	/// <summary>
	/// The GE2 games FeatureVille and Goose from their shipped configs (the definitions bundle's
	/// gamelist.json and game configs) against the server stand-in, and the rules of the pick game's
	/// evaluator.
	/// </summary>
	[Collection("EngineLoop")]
	public class GE2GamesTests
	{
		private static readonly string Definitions = Path.Combine(Root(AppContext.BaseDirectory), "001_EvvaRel", "Resources", "Bundles", "definitions");

		private static string Root(string folder)
		{
			return File.Exists(Path.Combine(folder, "Game.sln")) ? folder : Root(Path.GetDirectoryName(folder));
		}

		/// <summary>
		/// Connects the game's NetworkManager to the server, then opens the game as MainController does
		/// (the game list names it Version2; the configs come from the definitions bundle) and waits
		/// for its model: the state the MetaDataNetworkStrategy asks for. Afterwards the test game of
		/// GE2TestGame is the current one again.
		/// </summary>
		private static void InGame(string game, Action<string> body)
		{
			GE2TestGame.Start();
			global::Game.Tests.Start.StartTests.WithServer((url, serverLog) =>
			{
				DeviceAuthenticatonProvider.ClearSavedCredentials();
				AuthenticationProviderFactory.RegisterProvider(new DeviceAuthenticatonProvider());
				INetworkManager network = global::DorveRo.Network.Singleton<INetworkManager, NetworkManager>.Instance;
				network.ClientVersion = "1.0.0.1";
				network.RootUrl = new Uri(url);
				StartUpInfo startup = null;
				network.Connect<StartUpInfo>(index => { }, info => startup = info, ConnectionType.Initial);
				Assert.True(EngineLoop.RunUntil(() => startup != null, 3600), "no StartUpInfo\n" + global::Game.Tests.Start.StartTests.Text(serverLog));

				var downloads = new TestDownloads();
				foreach (string file in Directory.GetFiles(Definitions, "*.json"))
				{
					downloads.Texts[Path.GetFileName(file)] = File.ReadAllText(file);
				}
				GameList gameList = CachedDataManager.Instance.GetController<GameListController>().GameList;
				gameList.List.AddRange(new GameList(downloads.Texts["gamelist.json"]).List.Where(entry => !gameList.List.Any(known => known.GameName == entry.GameName)));
				GE2TestGame.Player.Level = 1;
				GE2TestGame.Player.LineBets = new List<MetaInfoUnlock> { new MetaInfoUnlock(1, 100) };
				PlayerPrefs.SetInt("LastBet", 0);
				// The scene's Bootstrap, whose start-up the state request names as its recovery; kept
				// inactive, so it does not start the app.
				var scene = new GameObject("Bootstrap");
				scene.SetActive(false);
				typeof(global::DorveRo.Slots.Bootstrap).GetProperty("Instance").SetValue(null, scene.AddComponent<global::DorveRo.Slots.Bootstrap>());
				try
				{
					GE2GameManager.GetInstance().TransitionToGame(game, null, GE2TestGame.Player, new GE2ReflectionHandler(), downloads);
					Assert.True(EngineLoop.RunUntil(() => GE2GameManager.GetInstance().GameModel.isInitilized, 3600), "no model\n" + global::Game.Tests.Start.StartTests.Text(serverLog));
					body(global::Game.Tests.Start.StartTests.Text(serverLog));
				}
				finally
				{
					// What the game's view sends as it is destroyed (GenericView.DestroyView); these tests make no view.
					GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.ON_DESTROY);
					GE2GameManager.GetInstance().TransitionToGame(GE2TestGame.Name, null, GE2TestGame.Player, new GE2ReflectionHandler(), new TestDownloads());
					typeof(global::DorveRo.Slots.Bootstrap).GetProperty("Instance").SetValue(null, null);
					UnityEngine.Object.Destroy(scene);
					EngineLoop.RunFrames(1);
				}
			});
		}

		private static decimal ServerCredits()
		{
			return GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<CommonModelStrategy>().Common.Balances.Credits;
		}

		/// <summary>
		/// A spin as the config's SpinRequest state makes it: the network adapter's Spin.
		/// </summary>
		private static void Spin(NetworkAdapter adapter)
		{
			bool done = false;
			adapter.StartCoroutine(Then(adapter.Spin(), () => done = true));
			Assert.True(EngineLoop.RunUntil(() => done, 1200));
		}

		private static System.Collections.IEnumerator Then(System.Collections.IEnumerator step, Action after)
		{
			yield return step;
			after();
		}

		// Two FeatureVille spins, each charged the bet (20 lines at the first line bet) and paid the
		// server's win, which the spin model's TotalPayout and the writable model's total carry.
		[Fact]
		public void FeatureVilleSpinsAreChargedAndPaidByTheServer()
		{
			InGame("FeatureVille", serverLog =>
			{
				Assert.Contains("GET /mobile/api/games/featureville/state -> 200", serverLog);
				var adapter = new GameObject("Network").AddComponent<NetworkAdapter>();
				for (int spin = 0; spin < 2; spin++)
				{
					decimal before = ServerCredits();
					Spin(adapter);
					long won = GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", -1);
					Assert.Equal(GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinModelStrategy>().TotalPayout, won);
					Assert.Equal(before - 2000 + won, ServerCredits());
				}
				UnityEngine.Object.Destroy(adapter.gameObject);
			});
		}

		// A Goose spin starts the egg hunt (every spin does with GAME_SERVER_GE2_BONUS_PERCENT=100);
		// its stage's pick view and evaluator, built from the config, play it pick by pick through
		// the view's pick handler to its end, and the hunt's award reaches the balance.
		[Fact]
		public void GooseEggHuntIsPlayedPickByPickAndPaid()
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_GE2_BONUS_PERCENT", "100");
			try
			{
				InGame("Goose", serverLog =>
				{
					var adapter = new GameObject("Network").AddComponent<NetworkAdapter>();
					Spin(adapter);
					Assert.True(GE2GameManager.GetInstance().GameModel.ComponentModel.getTriggered("EggHuntTrigger"));
					var strategies = new StrategyController();
					strategies.Init(new GameObject("StrategyNode").transform);
					Dictionary<string, AViewStrategy> stage = strategies.ProcessStrategies(GE2GameManager.GetInstance().GameModel.GameConfiguration.GetStage("EggHunt"));
					var view = (GE2PickMatchGameViewStrategy)stage["PickView"];
					GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.CHANGE_STATE, Heard);
					view.StartCoroutine(view.Init());
					EngineLoop.RunFrames(2);
					view.PickGameEvalStrategy.InitFromGameModel();
					decimal before = ServerCredits();
					long award = view.PickGameEvalStrategy.GetGameModelHelper().GetTotalPayout();

					for (int egg = 0; !events.Contains(GE2PickGameEvalStrategy.GameCompleteEvent); egg++)
					{
						Assert.True(egg < 12, string.Join(",", events));
						int heardBefore = events.Count;
						typeof(GE2PickMatchGameViewStrategy).GetMethod("OnPickSymbolSelected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
							.Invoke(view, new object[] { "Egg" + egg, "Untagged", egg });
						Assert.True(EngineLoop.RunUntil(() => events.Count > heardBefore, 1200));
						Assert.Equal(GE2PickGameEvalStrategy.PickResponseEvent, events.Last());
						Assert.Equal(egg, view.PickGameEvalStrategy.GetWritableModelHelper().GetLastPick().DisplayPosition);
						view.PickGameEvalStrategy.EvaluatePickGameState();
					}
					view.PickGameEvalStrategy.EvaluateGameComplete();
					Assert.True(EngineLoop.RunUntil(() => events.Last() == GE2PickGameEvalStrategy.GameCompleteResponseEvent, 1200));

					PickDefinition lastPick = view.PickGameEvalStrategy.GetGameModelHelper().GetPickDefinition(0, events.Count(e => e == GE2PickGameEvalStrategy.PickResponseEvent) - 1);
					Assert.Equal(PickAwardType.Collect, lastPick.PickValues[0].AwardType);
					Assert.Equal(before + award, ServerCredits());
					Assert.Equal(award, GE2GameManager.GetInstance().GameModel.writableModel.GetTypedElement<long>("TotalPayout", -1));
					GE2GameManager.GetInstance().Events.UnRegisterEvent(GameEvents.CoreEvents.CHANGE_STATE, Heard);
					UnityEngine.Object.Destroy(adapter.gameObject);
					UnityEngine.Object.Destroy(strategies.rootTransform.gameObject);
				});
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_GE2_BONUS_PERCENT", null);
			}
		}

		// A reveal asked with no pick values shows no value on the picked symbol and reveals nothing.
		[Fact]
		public void ARevealWithoutPickValuesLeavesTheSymbolUnrevealed()
		{
			var manager = new GameObject("PickSymbols").AddComponent<GE2PickSymbolManager>();
			var symbol = manager.gameObject.AddComponent<GE2PickSymbol>();
			symbol.WinTextObject = new GameObject("Value");
			symbol.WinTextObject.SetActive(false);
			manager.PickSymbols = new List<AGE2PickSymbol> { symbol };

			manager.StartCoroutine(manager.RevealSelected(new PickValue[0], 0, 0, 0f, 0f));
			EngineLoop.RunFrames(3);

			Assert.False(symbol.WinTextObject.activeSelf);
			UnityEngine.Object.Destroy(symbol.WinTextObject);
			UnityEngine.Object.Destroy(manager.gameObject);
		}

		// A mystery position on the third row of a reel (a reel with one padding symbol above its three rows) is
		// revealed in that row's slot, and the pick bonus event names that row.
		[Fact]
		public void AMysteryOnTheThirdRowIsRevealedThere()
		{
			InGame("FeatureVille", serverLog =>
			{
				GE2ComponentModel model = GE2GameManager.GetInstance().GameModel.ComponentModel;
				model.addModel("RevealOutcomesModelStrategy", "Spin");
				model.BeginDeserialize(Newtonsoft.Json.Linq.JObject.Parse("{\"Spin\":{\"PossibleWildFeature\":[{\"PerReelDisplayRowIndices\":[[0,0,3]],\"Aux\":[\"BONUS\"]}]}}"), new JsonSerializer());
				var reel = new GameObject("Reel").AddComponent<SlotReelStrategy>();
				reel.BeforeOutcomeSymbolsCount = 1;
				reel.SlotSymbolStrategies = new List<ASlotSymbolStrategy>();
				for (int slot = 0; slot < 4; slot++)
				{
					var symbol = reel.gameObject.AddComponent<SlotSymbolStrategy>();
					symbol.SymbolDictionary = new Dictionary<string, GameObject> { { "BONUS", new GameObject("BONUS") } };
					symbol.ReelIndex = 0;
					symbol.RowIndex = slot - 1;
					reel.SlotSymbolStrategies.Add(symbol);
				}
				var reels = reel.gameObject.AddComponent<ReelSetStrategy>();
				reels.SlotReelStrategies = new List<ASlotReelStrategy> { reel };
				var animations = reel.gameObject.AddComponent<HippodromeAnimationControllerStrategy>();
				animations.SwapSymbol = reel.gameObject.AddComponent<SwapSymbolStrategy>();
				animations.SwapSymbol.ReelSet = reels;
				var picked = new List<List<int>>();
				GameEvents.EventDelegate heard = data => picked.Add((List<int>)data);
				GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.ArtEvent.PICKBONUS_TRIGGERED, heard);

				animations.StartCoroutine(animations.PlayAnimationAtOutcomePosition(new[] { "", "BONUS" }));
				EngineLoop.RunFrames(5);

				GE2GameManager.GetInstance().Events.UnRegisterEvent(GameEvents.ArtEvent.PICKBONUS_TRIGGERED, heard);
				UnityEngine.Object.Destroy(reel.gameObject);
				Assert.Equal(new[] { new List<int> { 0, 2 } }, picked);
			});
		}

		// A game config with no models of its own takes those of the external config it lists, and
		// its load completes.
		[Fact]
		public void AConfigWithoutModelsTakesTheModelsOfItsExternalConfig()
		{
			GE2TestGame.Start();
			var downloads = new TestDownloads();
			downloads.Texts["base.json"] = "{\"ExternalConfiguration\":[\"external\"]}";
			downloads.Texts["external.json"] = "{\"Models\":{\"ModelStrategies\":[\"SpinModelStrategy\"]}}";
			GE2GameManager.GetInstance().TransitionToGame(GE2TestGame.Name, null, GE2TestGame.Player, new GE2ReflectionHandler(), downloads);
			GameConfiguration loaded = null;
			GE2ConfigManager.GetInstance().LoadConfigJSON("base", config => loaded = config);
			Assert.True(EngineLoop.RunUntil(() => loaded != null, 60), "the config did not load");
			Assert.Equal(new[] { "SpinModelStrategy" }, loaded.Models.ModelStrategies);
		}

		// The gamble adapter of a GE2 game that was left no longer handles the gamble: a gamble
		// that ends later reaches the next game's view, and the left game unlocks nothing.
		[Fact]
		public void AGambleAfterTheGameIsLeftIsNotHandledByItsGambleAdapter()
		{
			var gambleAdapter = new GameObject("Gamble").AddComponent<GambleAdapterStrategy>();
			gambleAdapter.SidebarCollectionStrategy = gambleAdapter.gameObject.AddComponent<SidebarCollectionStrategy>();
			gambleAdapter.Init();
			UnityEngine.Object.Destroy(gambleAdapter.gameObject);
			EngineLoop.RunFrames(1);
			int unlocks = 0, nextViewHeard = 0;
			EventManager.UnlockViewHandler unlocked = () => unlocks++;
			Action nextView = () => nextViewHeard++;
			EventManager.UnlockView += unlocked;
			GambleManager.GambleGameEnd += nextView;
			try
			{
				Exception thrown = Record.Exception(() => GambleManager.OnGambleGameEnd());
				Assert.Equal(0, unlocks);
				Assert.Null(thrown);
				Assert.Equal(1, nextViewHeard);
			}
			finally
			{
				EventManager.UnlockView -= unlocked;
				GambleManager.GambleGameEnd -= nextView;
			}
		}

		private readonly List<string> events = new List<string>();

		/// <summary>
		/// An evaluator of the current game, its pick state cleared; the state events it sends go to
		/// events.
		/// </summary>
		private GE2PickGameEvalStrategy NewEvaluator()
		{
			GE2TestGame.Start();
			var evaluator = new GameObject("Evaluator").AddComponent<GE2PickGameEvalStrategy>();
			evaluator.Init();
			evaluator.ResetEvaluator();
			GE2GameManager.GetInstance().Events.RegisterEvent(GameEvents.CoreEvents.CHANGE_STATE, Heard);
			return evaluator;
		}

		private void Heard(object stateEvent)
		{
			events.Add((string)stateEvent);
		}

		private static void Round(IGE2PickGameHelperWritableModel writable, int round, int picks, int maxPicks, int collects, int maxCollects)
		{
			writable.SetPicksComplete(round, picks);
			writable.SetMaxPicks(round, maxPicks);
			writable.SetCollectsComplete(round, collects);
			writable.SetCollectsRemaining(round, maxCollects - collects);
		}

		private void Done(GE2PickGameEvalStrategy evaluator)
		{
			GE2GameManager.GetInstance().Events.UnRegisterEvent(GameEvents.CoreEvents.CHANGE_STATE, Heard);
			UnityEngine.Object.Destroy(evaluator.gameObject);
		}

		// A round goes on until all its picks are made or all its collects found (a counter without a
		// maximum never ends it); a complete round begins the next one, and the last one ends the game.
		[Fact]
		public void RoundsEndByPicksOrCollectsAndTheLastRoundEndsTheGame()
		{
			GE2PickGameEvalStrategy evaluator = NewEvaluator();
			IGE2PickGameHelperWritableModel writable = evaluator.GetWritableModelHelper();
			writable.SetTotalRounds(2);
			Round(writable, 0, 1, 3, 0, 1);
			Round(writable, 1, 5, 0, 0, 0);

			evaluator.EvaluatePickGameState();
			Round(writable, 0, 2, 3, 1, 1);
			evaluator.EvaluatePickGameState();
			int roundAfterCollect = writable.GetCurrentRound();
			evaluator.EvaluatePickGameState();
			Round(writable, 1, 2, 2, 0, 0);
			evaluator.EvaluatePickGameState();

			Assert.Equal(new[] { GE2PickGameEvalStrategy.AwaitPickEvent, GE2PickGameEvalStrategy.RoundCompleteEvent, GE2PickGameEvalStrategy.AwaitPickEvent, GE2PickGameEvalStrategy.GameCompleteEvent }, events);
			Assert.Equal(1, roundAfterCollect);
			Assert.True(evaluator.EvaluateRoundsComplete());
			Done(evaluator);
		}

		// A pick is not taken at a position already picked, while another waits for its response, or
		// once the round is complete; the game complete request waits for the game's picks.
		[Fact]
		public void PicksAndTheGameCompleteRequestWaitForTheirTurn()
		{
			GE2PickGameEvalStrategy evaluator = NewEvaluator();
			IGE2PickGameHelperWritableModel writable = evaluator.GetWritableModelHelper();
			writable.SetTotalRounds(1);
			writable.SetPickGameInfo(new PickGameInfo());
			Round(writable, 0, 1, 3, 0, 1);
			PickIndexPair[] history = { new PickIndexPair { PickIndex = 0, DisplayPosition = 4 } };
			writable.SetPickHistory(0, ref history);

			writable.SetPickRequestDisplayPosition(4);
			evaluator.ProcessPickSymbolSelected();
			Assert.Null(writable.GetPickRequest());
			var waiting = new PickIndexPair { PickIndex = 1, DisplayPosition = 7 };
			writable.SetPickRequest(waiting);
			writable.SetPickRequestDisplayPosition(2);
			evaluator.ProcessPickSymbolSelected();
			Assert.Same(waiting, writable.GetPickRequest());
			writable.SetPickRequest(null);
			evaluator.EvaluateGameComplete();
			Assert.Null(writable.GetPickGameInfo().GameComplete);

			Round(writable, 0, 2, 3, 1, 1);
			evaluator.ProcessPickSymbolSelected();
			Assert.Null(writable.GetPickRequest());
			evaluator.EvaluateGameComplete();
			Assert.True(writable.GetPickGameInfo().GameComplete);
			Assert.Empty(events);
			Done(evaluator);
		}

		/// <summary>The game's sub-view, given the states its stage would build.</summary>
		private class StagedView : GenericView
		{
			public void Use(StateMachine states)
			{
				stateMachine = states;
			}
		}

		// The spin button's press (RETRIEVE_OUTCOME "OnSpin") and the state the main view adapter
		// names once the bet is spent (TRANSITION_COMMAND) move the stage's states as CHANGE_STATE does.
		[Fact]
		public void TheSpinButtonsPressAndTheAdaptersNextStateMoveTheStagesStates()
		{
			GE2TestGame.Start();
			var view = new GameObject("SubView").AddComponent<StagedView>();
			view.StartCoroutine(view.PrepareView());
			StateMachine states = new GameObject("States").AddComponent<StateMachine>();
			var noSequences = new Dictionary<string, SequenceViewModel>();
			states.AddState("Idle", new StateConfig { Transition = new Dictionary<string, string> { { "OnSpin", "Spin" } } }, noSequences);
			states.AddState("Spin", new StateConfig(), noSequences);
			states.AddState("SpinRequest", new StateConfig(), noSequences);
			states.InitialState = "Idle";
			view.Use(states);
			states.Init();
			EngineLoop.RunFrames(3);
			var visited = new List<string> { states.CurrentState.StateName };

			new GameObject("SpinButton").AddComponent<SpinButtonSpinState>().HandleButtonPress();
			EngineLoop.RunFrames(3);
			visited.Add(states.CurrentState.StateName);
			GE2GameManager.GetInstance().Events.DispatchEvent(GameEvents.CoreEvents.TRANSITION_COMMAND, "SpinRequest");
			EngineLoop.RunFrames(3);
			visited.Add(states.CurrentState.StateName);

			Assert.Equal(new[] { "Idle", "Spin", "SpinRequest" }, visited);
			GE2GameManager.GetInstance().Events.UnRegisterAll(view);
			UnityEngine.Object.Destroy(view.gameObject);
			UnityEngine.Object.Destroy(states.gameObject);
		}
	}
}
