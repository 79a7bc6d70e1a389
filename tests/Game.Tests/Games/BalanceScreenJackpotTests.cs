using System;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.Games
{
	/// <summary>
	/// ChinaMystery's and LionFestival's balance of fortune (every paid spin lands free spins, which offer it): its free
	/// spins taken, the game's view comes back with its jackpot meter, as it opened from the lobby with one.
	/// </summary>
	[Collection("EngineLoop")]
	public class BalanceScreenJackpotTests
	{
		const int Limit = 10800;

		[Theory]
		[InlineData("LionFestival", "EvvaRel.Games.Garvetra.LionFestival.LionFestivalBalanceSubView")]
		[InlineData("Chinamystery", "EvvaRel.Games.Garvetra.ChinaMystery.ChinaMysteryBalanceSubView")]
		public void The_game_comes_back_from_the_balance_screen_with_its_jackpot_meter(string game, string balanceView)
		{
			string[] settings = { "GAME_SERVER_BONUS_PERCENT", "GAME_SERVER_BONUS_GAME", "GAME_SERVER_BONUS_AIM" };
			string[] values = { "100", game, "freespins" };
			for (int i = 0; i < settings.Length; i++)
				Environment.SetEnvironmentVariable(settings[i], values[i]);
			try
			{
				Program.FromHome(program =>
				{
					dynamic main = program.Find("MainController");
					dynamic jackpots = program.Instance("SlotsMetaControllers").SlotsProgressiveController;
					dynamic slots = LobbyGamesTests.OpenGame(program, game);
					Assert.NotNull(jackpots.getProgressiveContainer());
					Program.Tap(slots.spinButton.GetComponent(program.T("ScalingButton")));

					// The balance screen, once it is up: its free spins button, shown and enabled as the intro ends, sends PlayFreeSpins to the view (its prefab's message).
					dynamic balance = null, button = null;
					Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && program.Is(balance = main.GetSubview(), balanceView) && !main.IsTransitioning()
						&& balance.freeSpinsButton.activeInHierarchy && (button = balance.freeSpinsButton.GetComponent(program.T("ScalingButton"))).IsEnabled && button.IsAcceptingInput, Limit), "no balance screen: " + main.GetSubview());
					balance.PlayFreeSpins();

					// Back in the game's new view, the jackpot container made in it.
					dynamic back = null, container = null;
					Assert.True(program.Until(() => LobbyGamesTests.Answered(program) && program.Is(back = main.GetSubview(), "EvvaRel.Framework.SlotsSubView") && !main.IsTransitioning()
						&& (container = jackpots.getProgressiveContainer()) != null && container.transform.IsChildOf(back.transform), Limit), "no jackpot container in " + main.GetSubview());
				});
			}
			finally
			{
				foreach (string setting in settings)
					Environment.SetEnvironmentVariable(setting, null);
			}
		}
	}
}
