using System;
using Game.Tests.Games;
using Xunit;
using Program = Game.Tests.Views.TimedBonusJobTests.Program;

namespace Game.Tests.GameEngine2
{
	/// <summary>
	/// The adventure in a GE2 game: FeatureVille's spins move it as the server counts it, and the
	/// definition's adventure strategies show its meter and its node's completion.
	/// </summary>
	[Collection("EngineLoop")]
	public class GE2AdventureTests
	{
		const int Limit = 10800;

		[Fact]
		public void FeatureVilles_spins_complete_the_adventures_first_node_and_its_meter_goes_on_to_the_next()
		{
			Program.FromHome(program =>
			{
				dynamic games = program.Instance("GameEngine2.GE2GameManager"), progress = program.Instance("PlayerProgressManager");
				Func<string> state = () => games.getGameController() == null ? "" : games.getGameController().getCurrentState();
				dynamic dialog = null;
				LobbyGamesTests.ToLobby(program);
				GE2ReentryTests.Open(program, "FeatureVille");

				// Spins through the spin button state's press handler: the server's first node asks for 5, the next for 10.
				int collected = 0;
				for (int spins = 1; spins <= 5; spins++)
				{
					decimal xp = progress.experienceBalance;
					program.Find("GameEngine2.Strategies.SpinButtonSpinState").HandleButtonPress();
					Assert.True(program.Until(() => progress.experienceBalance != xp && state() == "Idle", Limit), "spin " + spins + " did not end");
					while (program.Until(() => (dialog = program.Dialog) != null, 300))
					{
						Assert.True(program.Until(() => !dialog.isAnimating, Limit));
						if (AdventureMeterTests.Take(program, dialog))
							collected = spins;
					}
				}

				Assert.Equal(5, collected);
				dynamic meter = program.Find("GameEngine2.Strategies.AdventureAccumulatorStrategy");
				Assert.Equal(10, (int)meter.AccumulationTotal);
				Assert.Equal(0, (int)Program.Get(meter, "currentAccumulation"));
			});
		}
	}
}
