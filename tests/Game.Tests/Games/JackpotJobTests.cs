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
					dynamic main = program.Find("MainController");
					dynamic progress = program.Instance("PlayerProgressManager");
					dynamic jackpots = program.Instance("SlotsMetaControllers").SlotsProgressiveController;
					dynamic dialog = null;
					while (program.Until(() => (dialog = program.Dialog) != null, 300))
					{
						dialog.OnClose(false);
						Assert.True(program.Until(() => program.Dialog != dialog, Limit), "a pop-up stays up");
					}
					program.T("EventManager").GetMethod("OnTransitionToMenu").Invoke(null, new object[] { "Games", false });
					dynamic card = null, cardScript = null;
					Assert.True(program.Until(() => program.Is(main.GetSubview(), "GamesView") && Program.Get(main.GetSubview(), "m_cardsActive")
						&& (card = Card(main.GetSubview(), "Luxor")) != null && card.IsAcceptingInput && (cardScript = card.GetComponent(program.T("SlotsGameCard"))).IsClickable(), Limit), "no Luxor card");
					Program.Tap(card);
					Assert.True(program.Until(() => Program.Get(cardScript, "status").ToString() == "READY", Limit), "the card did not download");
					Program.Tap(card);
					dynamic slots = null, button = null;
					Assert.True(program.Until(() => Answered(program) && program.Is(slots = main.GetSubview(), "EvvaRel.Framework.SlotsSubView") && !main.IsTransitioning()
						&& slots.GetPopsicle().GetWagerPerLine() == 100L && (button = slots.spinButton.GetComponent(program.T("ScalingButton"))).IsAcceptingInput, Limit), "the game's view did not open");

					// The meter in view shows the game's jackpot as it counts up to the server's amount.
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

					Program.Tap(button);
					dynamic celebration = null;
					Assert.True(program.Until(() => Answered(program) & (celebration = program.Find("DorveRo.MyVegas.Mobile.Meta.Progressive.ProgressiveWinCelebration")) != null, Limit), "no jackpot celebration");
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
			Assert.True(program.Until(() => Answered(program) && button.IsAcceptingInput, Limit), "the spin button takes no tap");
			Program.Tap(button);
			Assert.True(program.Until(() => slots.CurrentSpinController.IsSpinning(), Limit), "the spin did not start");
			Assert.True(program.Until(() => Answered(program) && !slots.CurrentSpinController.IsSpinning(), Limit), "the spin did not end");
		}

		static bool Answered(Program program)
		{
			dynamic dialog = program.Dialog;
			if (dialog != null && !dialog.isAnimating)
				dialog.OnOk();
			return program.Dialog == null;
		}

		static dynamic Card(dynamic lobby, string game)
		{
			foreach (dynamic button in Program.Get(lobby, "m_cardList"))
				if (button.Tag != null && button.Tag.GameId == game)
					return button;
			return null;
		}
	}
}
