using DorveRo.Network.Models;
using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// PlayerProgressManager keeps the balances the server sends (through EventManager) and the
	/// deltas the game applies, and tells its listeners each time; it keeps the level each level-up
	/// shows and the server's latest level info.
	/// </summary>
	[Collection("EngineLoop")]
	public class PlayerProgressManagerTests
	{
		[Fact]
		public void Balances_from_the_server_replace_the_held_ones_and_a_negative_one_is_ignored()
		{
			PlayerProgressManager manager = PlayerProgressManager.GetInstance();
			manager.SetBalances(100, 20, 300);
			int updates = 0;
			System.Action counter = () => updates++;
			manager.OnBalanceUpdate += counter;

			EventManager.OnBalancesUpdate(new Balances { Credits = 5000, Loyalty = -1, Experience = 750 });
			manager.OnBalanceUpdate -= counter;

			Assert.Equal(5000m, manager.creditsBalance);
			Assert.Equal(20m, manager.loyaltyBalance);
			Assert.Equal(750m, manager.experienceBalance);
			Assert.Equal(1, updates);
		}

		[Fact]
		public void Deltas_add_to_the_balances_and_never_take_one_below_zero()
		{
			PlayerProgressManager manager = PlayerProgressManager.GetInstance();
			manager.SetBalances(100, 20, 300);

			manager.UpdateBalances(-250, 5, 40);

			Assert.Equal(0m, manager.creditsBalance);
			Assert.Equal(25m, manager.loyaltyBalance);
			Assert.Equal(340m, manager.experienceBalance);
		}

		[Fact]
		public void A_level_up_shown_after_a_later_one_arrived_takes_its_own_level_and_keeps_the_latest_info()
		{
			PlayerProgressManager manager = PlayerProgressManager.GetInstance();
			LevelInfo level4 = new LevelInfo { Level = 4, CreditsAwardedForCompletion = 2000 };
			manager.SetLevelInfo(level4);

			manager.UpdatePlayerLevel(3);

			Assert.Equal(3, manager.currentLevel);
			Assert.Same(level4, manager.levelInfo);
		}
	}
}
