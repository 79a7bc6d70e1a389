using System;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.Games
{
	/// <summary>
	/// The progressive jackpot in a game's view, as a new player reaches it: the game's meter, a jackpot win at the
	/// jackpot's line bet (the server stand-in made to pay it on every such spin), its celebration collected through
	/// its own button, then play going on.
	/// </summary>
	[Collection("EngineLoop")]
	public class JackpotJobTests
	{
		const int Limit = 10800;

		[Fact]
		public void A_jackpot_win_in_view_shows_its_celebration_and_play_goes_on_once_it_is_collected()
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_JACKPOT_ODDS", "1");
			try
			{
				Program.FromHome(program =>
				{
					dynamic progress = program.Instance("PlayerProgressManager");
					dynamic jackpots = program.Instance("SlotsMetaControllers").SlotsProgressiveController;
					LobbyGamesTests.OpenGame(program, "Luxor");

					// The meter in view shows the game's jackpot, the server's amount, counted up from its lower bound and shown as its text.
					dynamic counter = Program.Get(jackpots.getProgressiveContainer(), "containerCounterView").GetComponent(program.T("ProgressiveCounterView"));
					dynamic jackpot = Program.Get(counter, "progressiveData");
					program.Until(() => false, 30);
					Assert.Equal(jackpots.getProgressiveActualValue("Luxor"), (int)jackpot.Balance);
					Assert.True(jackpot.DisplayedBalance >= jackpot.Balance * 95 / 100 && jackpot.DisplayedBalance <= jackpot.Balance, "meter at " + jackpot.DisplayedBalance);
					Type formatting = program.T("NumberFormatter+FORMATTING");
					Assert.Equal(program.T("NumberFormatter").GetMethod("FormatNumber", new[] { typeof(long), formatting, typeof(int) })
						.Invoke(null, new object[] { (long)jackpot.DisplayedBalance, Enum.Parse(formatting, "COMMAS_ONLY"), 2 }), Program.Get(counter, "progressiveCounterText").text);

					// The jackpot opens at the second line bet, from level 2.
					while (progress.currentLevel < 2)
						Spin(program);
					// The bet buttons sit on the bet panel, which the level-2 tutorial opens; where a bonus round came between (the
					// game's view built again), the player opens it with its grip (OnPopPopsicle, the grip's handler).
					dynamic popsicle = Ready(program).GetPopsicle();
					if (!program.Until(() => popsicle.IsOpen(), 120))
						popsicle.OnPopPopsicle();
					Assert.True(program.Until(() => popsicle.IsOpen(), Limit), "the bet panel does not open");
					popsicle.OnBetLinePlus();
					Assert.Equal(200L, (long)popsicle.GetWagerPerLine());

					// The jackpot spin.
					Program.Tap(Button(program, Ready(program)));
					dynamic celebration = null;
					Assert.True(program.Until(() => LobbyGamesTests.Answered(program) & (celebration = program.Find("DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveWinCelebration")) != null, Limit), "no jackpot celebration");
					Assert.True(jackpots.progressiveWonOnSpin());
					dynamic spin = program.Instance("GameManager").GetMetaData().GetState("SlotsState").LastSpinResult;
					Assert.Equal((decimal)spin.Common.Balances.Credits, progress.creditsBalance);
					program.Until(() => false, 120);
					celebration.OnCollectButtonPressed(celebration.CollectButton);
					Spin(program, "play does not go on after the celebration");
				});
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_JACKPOT_ODDS", null);
			}
		}

		/// <summary>
		/// Another player's jackpot, won while playing through Facebook, reaches a player who is not logged in to
		/// Facebook: its announcement plays at the end of a spin and ends, so the next one can play.
		/// </summary>
		[Fact]
		public void Another_players_jackpot_is_announced_to_a_player_not_on_Facebook_and_the_announcement_ends()
		{
			Program.FromHome(program =>
			{
				dynamic jackpots = program.Instance("SlotsMetaControllers").SlotsProgressiveController;
				LobbyGamesTests.OpenGame(program, "Luxor");
				// As a new winner in the jackpot's data reaches the game (SlotsProgressiveController.OnNewJackpotWinner).
				jackpots.queueRemoteWinEvent("100000000000002", 1000000L);
				Spin(program);
				// Played on till the game takes a spin again: the spin's end has started the announcement. The meter is the one
				// in view then: where the spin's bonus symbols started a round, the round's end built the game's view anew, with
				// a new meter, and the one that played the announcement went with the old view.
				Ready(program);
				dynamic container = jackpots.getProgressiveContainer();
				Assert.Equal(0, (int)Program.Get(jackpots, "RemoteWinEvents").Count);
				Assert.True(program.Until(() => !(bool)Program.Get(container, "playingAnim"), 1800), "the announcement does not end");
			});
		}

		/// <summary>A spin through the view's spin button once the game takes one (see Ready).</summary>
		static void Spin(Program program, string refused = "the spin button takes no tap")
		{
			dynamic slots = Ready(program, refused);
			Program.Tap(Button(program, slots));
			Assert.True(program.Until(() => slots.CurrentSpinController.IsSpinning(), Limit), "the spin did not start");
		}

		/// <summary>
		/// Plays on as a player does until the game's view takes a spin, and returns that view: a dialog answered with its
		/// OK, a pick or wheel round that a spin brought (its own view; the game's view is built again after it) played
		/// through its tiles' and buttons' handlers, free spins watched. A spin's end is not enough: the spin button takes
		/// input again before the spin's bonus round comes up, and the game refuses a spin (CoStartSpinReels) till that round
		/// is over (IsReadyToSpin) and a jackpot won is collected.
		/// </summary>
		static dynamic Ready(Program program, string refused = "the spin button takes no tap")
		{
			dynamic main = program.Find("MainController"), view = null;
			Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && !main.IsTransitioning() && Play(program, view = main.GetSubview()), Limit),
				refused + ": " + view);
			return view;
		}

		static bool Play(Program program, dynamic view)
		{
			if (program.Is(view, "EvvaRel.Games.Luxor.LuxorPickBonusSubView"))
			{
				// A tile of the layer in play, once the opening has lifted the scrim (lastActionTime set); a picked tile leaves its row.
				dynamic row = Program.Get(view, "LayersButton")[Math.Min(3, (int)Program.Get(view, "LayerIndex"))].transform.GetChild(0);
				if (Program.Get(view, "lastActionTime") > 0f && row.childCount > 0)
					view.Picked(row.GetChild(0).gameObject);
			}
			else if (program.Is(view, "EvvaRel.Games.Luxor.LuxorWheelBonusSubView"))
			{
				// The wheel spun once, then its win collected.
				if (view.CollectButton.IsEnabled)
					view.Collect();
				else if (view.SpinButton.IsEnabled && !Program.Get(view, "hasShownWheel"))
					view.Spin();
			}
			return program.Is(view, "EvvaRel.Framework.SlotsSubView") && program.Is(view.CurrentSpinController, "EvvaRel.Framework.SlotsSpinController")
				&& view.CurrentSpinController.IsReadyToSpin() && !program.Instance("SlotsMetaControllers").SlotsProgressiveController.progressiveWonOnSpin()
				&& view.spinButton.GetComponent(program.T("HUDItem")).isShown() && Button(program, view).IsAcceptingInput;
		}

		[Fact]
		public void The_meter_counts_up_at_its_rate_for_the_time_that_passes()
		{
			var jackpot = new global::DorveRo.MyVegas.Mobile.Meta.Progressive.JackpotDataWrapper();
			jackpot.SetBalance(100000000000m, 200m, 0.96m);
			var meter = new UnityEngine.GameObject("ProgressiveCounter");
			var camera = UnityEngine.Camera.main == null ? new UnityEngine.GameObject("Camera") { tag = "MainCamera" } : null;
			try
			{
				if (camera != null)
					camera.AddComponent<UnityEngine.Camera>();
				meter.AddComponent<UnityEngine.MeshRenderer>();
				var counter = meter.AddComponent<ProgressiveCounterView>();
				counter.Initialize(jackpot);
				counter.SetJackpotInfoData(1m, 0.95m, 0.01m);
				UnityEngine.EngineLoop.RunFrames(30);

				long shown = jackpot.DisplayedBalance;
				float from = UnityEngine.Time.unscaledTime;
				UnityEngine.EngineLoop.RunFrames(60);
				decimal atRate = 0.01m * (jackpot.Balance - shown) * (decimal)(UnityEngine.Time.unscaledTime - from);
				Assert.True(jackpot.DisplayedBalance - shown > atRate / 2, "the meter rose " + (jackpot.DisplayedBalance - shown) + " where its rate gives " + atRate);
			}
			finally
			{
				UnityEngine.Object.Destroy(meter);
				if (camera != null)
					UnityEngine.Object.Destroy(camera);
			}
		}

		static dynamic Button(Program program, dynamic slots)
		{
			return slots.spinButton.GetComponent(program.T("ScalingButton"));
		}
	}
}
