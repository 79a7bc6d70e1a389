using System;
using System.IO;
using System.Linq;
using DorveRo.Network;
using DorveRo.Network.Models;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using Game.Tests.Start;
using Game.Tests.Views;
using UnityEngine;
using Xunit;

namespace Game.Tests.Games
{
	/// <summary>
	/// The lobby's games against the server stand-in: each first-engine game of the shipped game list is one that
	/// DotNetMobileServer registers (by the client's names), and reads its state and spins through its own
	/// controller unless the server's level ladder keeps it locked for a new player; and a game opens from its lobby
	/// card as a player opens it, spins in its own view, and its back button goes to the lobby, the lobby's home.
	/// </summary>
	[Collection("EngineLoop")]
	public class LobbyGamesTests
	{
		[Fact]
		public void Every_listed_game_reads_its_state_and_spins_through_its_controller_unless_locked()
		{
			StartTests.WithServer((url, serverLog) =>
			{
				ConfigManager.Get<SlotsConfig>();
				DeviceAuthenticatonProvider.ClearSavedCredentials();
				AuthenticationProviderFactory.RegisterProvider(new DeviceAuthenticatonProvider());
				var network = Singleton<INetworkManager, NetworkManager>.Instance;
				network.ClientVersion = "1.0.0.1";
				network.RootUrl = new Uri(url);
				global::DorveRo.Network.Models.Index index = null;
				StartUpInfo startup = null;
				network.Connect<StartUpInfo>(i => index = i, s => startup = s, ConnectionType.Initial);
				Assert.True(Until(() => startup != null), "no StartUpInfo\n" + StartTests.Text(serverLog));
				// What the scene holds: the managers the games' models register with and report to, and Bootstrap, the
				// state requests' recovery target (this test has made the connection itself). Managers is the scene's one
				// root of that name (Manager.GetInstance finds the first): an earlier test's managers may have made it.
				var managers = GameObject.Find("/Managers") ?? new GameObject("Managers");
				managers.AddComponent<GameManager>();
				managers.AddComponent<SlotsMetaControllers>();
				new GameObject("Bootstrap").AddComponent<global::DorveRo.Slots.Bootstrap>().enabled = false;
				var server = DotNetMobileServer.GetInstance();
				server.InitializeDynamicEndpointControllers(index);

				var listed = new GameList(File.ReadAllText(Path.Combine(StartTests.Root, "001_EvvaRel", "Resources", "Bundles", "definitions", "gamelist.json"))).List;
				var games = listed.Where(e => e.ParsedGameEngineVersion == global::GameEngine2.GameEngineCommonConfig.GameEngineVersion.GE1_5).Select(e => e.GameName).ToList();
				Assert.Equal(25, games.Count);
				// A new player opens most games; the few kept for later levels are refused.
				var open = games.Where(game => State(server, game, serverLog) != null).ToList();
				Assert.InRange(games.Count - open.Count, 1, 5);

				decimal credits = startup.Common.Balances.Credits;
				foreach (string game in open)
				{
					// The game reads its state as it opens (the current game's model), then spins.
					var metaData = State(server, game, serverLog);
					Assert.Contains(100L, ((State)metaData.GetState("SlotsState")).ValidPaylineWagers);
					SpinResult spin = null;
					server.Slots_Spin(game, 100, 0, s => spin = s, () => { });
					Assert.True(Until(() => spin != null), game + ": no spin answer\n" + StartTests.Text(serverLog));
					var deltas = spin.Common.Balances.Deltas.Where(d => d.CurrencyType == DeltaCurrencyType.Credits).ToList();
					// The Garvetra games' spins wager a side bet beside the paylines (SW: ten line bets, their SIDEBET).
					long side = new[] { "Chinamystery", "LionFestival", "Maskedballnights" }.Contains(game) ? 100L * global::EvvaRel.Games.Garvetra.MaskedBallNights.MaskedBallNightsSlotsSubView.SIDEBET : 0L;
					long bet = 100L * metaData.GetPaylineDisplayConfig().totalPaylines + side;
					long paylines = Enumerable.Range(0, spin.PLW.Length / 3).Sum(i => spin.PLW[3 * i + 1]);
					Assert.Equal(-bet, deltas.First().Amount);
					Assert.True(deltas.Where(d => d.Reason == DeltaReason.ReelSpin).Sum(d => d.Amount) >= paylines - bet, game + ": the stops' win is not paid");
					Assert.Equal(credits + deltas.Sum(d => d.Amount), spin.Common.Balances.Credits);
					Assert.Contains(spin.Common.Balances.Deltas, d => d.CurrencyType == DeltaCurrencyType.Experience && d.Amount > 0);
					credits = spin.Common.Balances.Credits;
				}
			});
		}

		/// <summary>Frames (each at least 1/60 s) a wait in a started program may take: generous, it ends once its condition holds.</summary>
		const int Limit = 10800;

		[Fact]
		public void A_game_opens_from_its_lobby_card_spins_in_its_view_and_goes_back_to_the_lobby_then_home()
		{
			TimedBonusJobTests.Program.FromHome(program =>
			{
				dynamic progress = program.Instance("PlayerProgressManager");
				dynamic slots = OpenGame(program, "Atw");
				dynamic button = slots.spinButton.GetComponent(program.T("ScalingButton"));

				// A spin through the view's spin button; a dialog it brings up (the adventure's progress) is answered too.
				decimal before = progress.creditsBalance;
				long bet = slots.GetSpinCost();
				TimedBonusJobTests.Program.Tap(button);
				Assert.True(program.Until(() => slots.CurrentSpinController.IsSpinning(), Limit), "the spin did not start");
				Assert.True(program.Until(() => Answered(program) && !slots.CurrentSpinController.IsSpinning(), Limit), "the spin did not end");

				// It charged the bet and paid the stops' win; the balance is the server's.
				dynamic spin = program.Instance("GameManager").GetMetaData().GetState("SlotsState").LastSpinResult;
				long paylines = 0, credits = 0, charged = 0;
				for (int i = 0; i < spin.PLW.Length / 3; i++) paylines += (long)spin.PLW[3 * i + 1];
				foreach (dynamic delta in spin.Common.Balances.Deltas)
					if (delta.CurrencyType.ToString() == "Credits")
					{
						if (charged == 0) charged = (long)delta.Amount;
						credits += (long)delta.Amount;
					}
				Assert.Equal(-bet, charged);
				Assert.True(credits >= paylines - bet, "the stops' win is not paid");
				Assert.Equal(before + credits, progress.creditsBalance);
				Assert.Equal((decimal)spin.Common.Balances.Credits, progress.creditsBalance);
				Assert.True(progress.experienceBalance > 0m, "no XP");

				// Back, as a player taps it: the game's back opens the lobby, and the lobby's goes home.
				dynamic main = program.Find("MainController");
				Back(program);
				Assert.True(program.Until(() => program.Is(main.GetSubview(), "GamesView") && !main.IsTransitioning(), Limit), "back from the game: " + main.GetSubview());
				Back(program);
				Assert.True(program.Until(() => program.Is(main.GetSubview(), "HomeView") && !main.IsTransitioning(), Limit), "back from the lobby: " + main.GetSubview());
			});
		}

		[Fact]
		public void Back_pressed_at_home_leaves_home_up_and_taking_taps()
		{
			TimedBonusJobTests.Program.FromHome(program =>
			{
				dynamic main = program.Find("MainController");
				dynamic dialog = null;
				while (program.Until(() => (dialog = program.Dialog) != null, 300))
				{
					dialog.OnClose(false);
					Assert.True(program.Until(() => program.Dialog != dialog, Limit), "a pop-up stays up");
				}

				// What the back button and the device's back key call, with home the only view on the stack.
				program.Find("MainView").BackButtonTransition();

				Assert.True(program.Until(() => !main.IsTransitioning(), Limit), "still transitioning");
				Assert.True(program.Until(() => program.Instance("GuiWidgetManager").IsInputEnabled(), 300), "input stays off");
				Assert.True(program.Is(main.GetSubview(), "HomeView"), "not home: " + main.GetSubview());
			});
		}

		/// <summary>
		/// A manual spin's win brings the gamble offer (Atw hosts it from level 1), whose button ends any autospin; an
		/// autospin the player then starts from the popsicle is still on as its first spin ends. (A level-up's unlock
		/// tutorial ends autospins itself just after its spin, so the offer's spin is one that does not level up.)
		/// </summary>
		[Fact]
		public void An_autospin_started_after_a_manual_spins_gamble_offer_plays_on()
		{
			TimedBonusJobTests.Program.FromHome(program =>
			{
				dynamic slots = OpenGame(program, "Atw"), main = program.Find("MainController");
				dynamic button = slots.spinButton.GetComponent(program.T("ScalingButton"));
				dynamic controller = slots.CurrentSpinController;
				int offers = 0, ended = 0;
				bool leveledUp = false, autospinOn = false, roundStarted = false;
				Action offered = () => offers++;
				System.Reflection.EventInfo shown = program.T("DorveRo.Meta.Gamble.GambleManager").GetEvent("GambleButtonShown");
				System.Reflection.EventInfo spinComplete = program.T("SlotsEventManager").GetEvent("SpinComplete");
				Delegate spinEnded = (Delegate)TimedBonusJobTests.Program.Callback(spinComplete.EventHandlerType, r =>
				{
					ended++;
					leveledUp = ((dynamic)r).Common.LevelUpEvent != null;
					autospinOn = controller.IsAutoSpinMode();
					roundStarted = false;
					foreach (dynamic component in ((dynamic)r).BonusComponents)
						roundStarted |= program.Is(component, "EvvaRel.Games.Atw.HogBonusTriggeredComponent") && component.HasTriggered();
				});
				shown.AddEventHandler(null, offered);
				spinComplete.AddEventHandler(null, spinEnded);
				try
				{
					// Manual spins until a win brings the offer on a spin that does not level up.
					for (int spins = 0, offersBefore = 0; offersBefore == offers || leveledUp; spins++)
					{
						Assert.True(spins < 30, "no win brought the gamble offer in 30 spins");
						// A spin's bonus round leaves the game for its own view, and the game's view is built anew after it.
						Assert.True(program.Until(() => Hunted(program) && Answered(program) && program.Is(slots = main.GetSubview(), "EvvaRel.Games.Atw.AtwSlotsSubView")
							&& program.Is(controller = slots.CurrentSpinController, "EvvaRel.Games.Atw.AtwSlotsSpinController") && !controller.IsSpinning()
							&& (button = slots.spinButton.GetComponent(program.T("ScalingButton"))).IsAcceptingInput, Limit), "the spin button takes no tap");
						int before = ended;
						offersBefore = offers;
						TimedBonusJobTests.Program.Tap(button);
						Assert.True(program.Until(() => Hunted(program) && Answered(program) && ended > before, Limit), "the spin did not end");
					}

					// The popsicle opened as its button opens it, then its first autospin button that the level has unlocked.
					dynamic popsicle = slots.GetPopsicle();
					if (!popsicle.IsOpen())
						popsicle.OnPopPopsicle();
					Assert.True(program.Until(() => popsicle.IsOpen(), Limit), "the popsicle did not open");
					dynamic autospin = null;
					foreach (dynamic b in popsicle.buttons)
						if (autospin == null && !b.locked)
							autospin = b;
					Assert.NotNull(autospin);
					int first = ended;
					autospin.OnAutoSpin((string)autospin.GetComponent(program.T("ScalingButton")).messageString);
					Assert.True(program.Until(() => controller.IsAutoSpinMode(), Limit), "the autospin did not start");
					// Unless that spin completes the challenge that opens the strip, whose flow takes the game there before the spin
					// ends (StripEventHandler.showStripUnlockFlow), or its bonus symbols start Atw's round, which ends autospins
					// (PlayBonusGame).
					bool strip = false;
					Assert.True(program.Until(() => (strip = program.Is(main.GetSubview(), "StripSubView")) || Hunted(program) && Answered(program) && ended > first, Limit),
						"the autospin's first spin did not end");
					Assert.True(autospinOn || roundStarted || strip, "the autospin ended with its first spin");
				}
				finally
				{
					shown.RemoveEventHandler(null, offered);
					spinComplete.RemoveEventHandler(null, spinEnded);
				}
			});
		}

		/// <summary>Taps MainView's back button once a player can: shown, and taking touches.</summary>
		internal static void Back(TimedBonusJobTests.Program program)
		{
			dynamic view = program.Find("MainView"), button = TimedBonusJobTests.Program.Get(view, "backButton");
			Assert.True(program.Until(() => Answered(program) && !program.Find("MainController").IsTransitioning() && TimedBonusJobTests.Program.Get(view, "backButtonHI").isShown()
				&& button.gameObject.activeInHierarchy && button.IsAcceptingInput && program.Instance("GuiWidgetManager").IsInputEnabled(), Limit), "the back button takes no tap");
			TimedBonusJobTests.Program.Tap(button);
		}

		/// <summary>From home: the home's pop-ups closed, the lobby, then the game's card tapped until its view is up at the
		/// first bet, ready to spin.</summary>
		internal static dynamic OpenGame(TimedBonusJobTests.Program program, string game)
		{
			dynamic main = program.Find("MainController");
			ToLobby(program);
			// The first tap on a game's card downloads it, the next opens it.
			dynamic card = null, cardScript = null;
			Assert.True(program.Until(() => program.Is(main.GetSubview(), "GamesView") && TimedBonusJobTests.Program.Get(main.GetSubview(), "m_cardsActive")
				&& (card = Card(main.GetSubview(), game)) != null && card.IsAcceptingInput && (cardScript = card.GetComponent(program.T("SlotsGameCard"))).IsClickable(), Limit),
				"no " + game + " card to tap");
			TimedBonusJobTests.Program.Tap(card);
			Assert.True(program.Until(() => TimedBonusJobTests.Program.Get(cardScript, "status").ToString() == "READY", Limit),
				"the card did not download: " + TimedBonusJobTests.Program.Get(cardScript, "status"));
			// The open tap once the lobby takes taps again (its cards come in after a download begun as the lobby opened).
			Assert.True(program.Until(() => TimedBonusJobTests.Program.Get(main.GetSubview(), "m_cardsActive") && card.IsAcceptingInput, Limit), "the card takes no tap to open");
			TimedBonusJobTests.Program.Tap(card);
			// A pop-up the view brings up as it opens (the adventure's introduction) is answered with its OK.
			dynamic slots = null, button = null;
			Assert.True(program.Until(() => Answered(program) && program.Is(slots = main.GetSubview(), "EvvaRel.Framework.SlotsSubView") && !main.IsTransitioning()
				&& slots.GetPopsicle().GetWagerPerLine() == 100L && (button = slots.spinButton.GetComponent(program.T("ScalingButton"))).IsAcceptingInput, Limit),
				"the game's view did not open: " + main.GetSubview() + " transitioning=" + main.IsTransitioning() + " dialog=" + program.Dialog
				+ " wager=" + (program.Is(slots, "EvvaRel.Framework.SlotsSubView") ? slots.GetPopsicle().GetWagerPerLine().ToString() : "-") + " accepting=" + (button == null ? "-" : button.IsAcceptingInput.ToString()));
			return slots;
		}

		/// <summary>From home: the pop-ups the home shows after the wheel, closed as their close buttons close them, then
		/// the home's Games card: the lobby.</summary>
		internal static void ToLobby(TimedBonusJobTests.Program program)
		{
			dynamic dialog = null;
			while (program.Until(() => (dialog = program.Dialog) != null, 300))
			{
				dialog.OnClose(false);
				Assert.True(program.Until(() => program.Dialog != dialog, Limit), "a pop-up stays up");
			}
			program.T("EventManager").GetMethod("OnTransitionToMenu").Invoke(null, new object[] { "Games", false });
		}

		/// <summary>Answers a dialog that is up, once it has animated in, with its OK; true when none is up.</summary>
		internal static bool Answered(TimedBonusJobTests.Program program)
		{
			dynamic dialog = program.Dialog;
			if (dialog != null && !dialog.isAnimating)
				dialog.OnOk();
			return program.Dialog == null;
		}

		/// <summary>
		/// Atw's bonus, which a spin's bonus symbols start, played as a player plays it: in the hidden-object round, the
		/// objects it lists, one by one, and its dialogs' buttons, which send their message to the round's view; after its
		/// free spins, the journey dialog's carry-on button, which sends its message to the dialog. True when neither is up.
		/// </summary>
		internal static bool Hunted(TimedBonusJobTests.Program program)
		{
			dynamic main = program.Find("MainController"), view = main.GetSubview(), dialog = program.Dialog;
			if (program.Is(dialog, "EvvaRel.Games.Atw.ContinuePopUp"))
			{
				if (!dialog.isAnimating)
					((object)dialog).GetType().GetMethod((string)dialog.transform.Find("Body/NP-CONTINUE").GetComponent(program.T("ScalingButton")).messageName).Invoke(dialog, null);
				return false;
			}
			if (!program.Is(view, "EvvaRel.Games.Atw.AtwHogBonusSubView"))
				return true;
			if (dialog != null)
			{
				dynamic button = dialog.cancelButton == null ? null : dialog.cancelButton.GetComponent(program.T("ScalingButton"));
				if (dialog.isAnimating)
					return false;
				if (button != null && button.targetObject != null)
					TimedBonusJobTests.Program.Tap(button);
				else
					dialog.OnOk();
				return false;
			}
			if (main.IsTransitioning() || TimedBonusJobTests.Program.Get(view, "isReadyToExit"))
				return false;
			dynamic hidden = TimedBonusJobTests.Program.Get(view, "hiddenObjects");
			if (hidden != null && hidden.ActiveHiddenObjects != null)
				foreach (dynamic item in hidden.ActiveHiddenObjects)
				{
					dynamic found = item.gameObject == null ? null : item.gameObject.GetComponent(program.T("BaseButton"));
					if (found != null && item.gameObject.GetComponent(program.T("Collider")).enabled && found.IsAcceptingInput)
					{
						TimedBonusJobTests.Program.Tap(found);
						break;
					}
				}
			return false;
		}

		/// <summary>The lobby's card for the game.</summary>
		internal static dynamic Card(dynamic lobby, string game)
		{
			foreach (dynamic button in TimedBonusJobTests.Program.Get(lobby, "m_cardList"))
				if (button.Tag != null && button.Tag.GameId == game)
					return button;
			return null;
		}

		/// <summary>Runs frames until done, with a generous real-time limit (a slow machine answers late, not never).</summary>
		static bool Until(Func<bool> done, int seconds = 180)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!EngineLoop.RunUntil(done, 60))
				if (clock.Elapsed.TotalSeconds > seconds)
					return false;
			return true;
		}

		/// <summary>The game's state through its controller, or null where the server refuses it.</summary>
		static IGameModelsMetaData State(DotNetMobileServer server, string game, System.Text.StringBuilder serverLog)
		{
			IGameModelsMetaData metaData = null;
			bool refused = false;
			server.Game_GetMetaData(game, m => metaData = m, () => refused = true, false);
			Assert.True(Until(() => metaData != null || refused), game + ": no state answer\n" + StartTests.Text(serverLog));
			return metaData;
		}
	}
}
