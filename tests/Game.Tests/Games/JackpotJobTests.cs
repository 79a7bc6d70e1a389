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
					dynamic slots = LobbyGamesTests.OpenGame(program, "Luxor");
					dynamic button = slots.spinButton.GetComponent(program.T("ScalingButton"));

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
						Spin(program, slots, button);
					dynamic popsicle = slots.GetPopsicle();
					// The bet buttons sit on the popsicle, which the player drags open first.
					program.T("PopSlideItem").GetMethod("PopOpen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(popsicle, null);
					program.Until(() => false, 60);
					popsicle.OnBetLinePlus();
					Assert.Equal(200L, (long)popsicle.GetWagerPerLine());

					// The last spin's win celebration holds the spin button until it ends: the player taps once it takes input.
					Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && button.IsAcceptingInput, Limit), "the spin button takes no tap");
					Program.Tap(button);
					dynamic celebration = null;
					Assert.True(program.Until(() => LobbyGamesTests.Answered(program) & (celebration = program.Find("DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveWinCelebration")) != null, Limit), "no jackpot celebration");
					Assert.True(jackpots.progressiveWonOnSpin());
					dynamic spin = program.Instance("GameManager").GetMetaData().GetState("SlotsState").LastSpinResult;
					Assert.Equal((decimal)spin.Common.Balances.Credits, progress.creditsBalance);
					program.Until(() => false, 120);
					celebration.OnCollectButtonPressed(celebration.CollectButton);
					Assert.True(program.Until(() => !jackpots.progressiveWonOnSpin() && button.IsAcceptingInput, Limit), "play does not go on after the celebration");
					Spin(program, slots, button);
				});
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_JACKPOT_ODDS", null);
			}
		}

		/// <summary>A spin through the view's spin button, a dialog it brings up answered with its OK.</summary>
		static void Spin(Program program, dynamic slots, dynamic button)
		{
			Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && button.IsAcceptingInput, Limit), "the spin button takes no tap");
			Program.Tap(button);
			Assert.True(program.Until(() => slots.CurrentSpinController.IsSpinning(), Limit), "the spin did not start");
			Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && !slots.CurrentSpinController.IsSpinning(), Limit), "the spin did not end");
		}
	}
}
