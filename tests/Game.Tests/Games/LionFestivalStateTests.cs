/*
 * Checks where a LionFestival State takes its balance-of-fortune offer. It comes from the
 * free-spin batch while the batch lists one, otherwise from the saved wheel state. When the DTO
 * has neither, there is no offer.
 */
using DorveRo.Network.Models.Games.Garvetra.LionFestival;
using EvvaRel.Games.Garvetra.LionFestival;
using Xunit;

namespace Game.Tests.Games
{
	public class LionFestivalStateTests
	{
		[Fact]
		public void TheWheelOfferComesFromTheFreeSpinBatchElseFromTheSavedWheel()
		{
			var fromBatch = new State(new LionFestivalGameStateDTO
			{
				FreeSpinState = new[] { new ClientFreeSpinState { NumRemainingFreeSpins = 25, OriginalTotalFreeSpins = new[] { 25 }, SampleCompliantFreeSpinWagers = new[] { 500L }, BalanceOfFortuneAvailable = new[] { new BalanceOfFortuneAvailableDTO { BScreen = true, MinChips = 100, MaxChips = 900 } } } },
				BalanceOfFortuneState = new[] { new BalanceOfFortuneState { BasisFreeSpinCount = 20, MoneyLeft = 50m } }
			});
			var fromSavedWheel = new State(new LionFestivalGameStateDTO
			{
				FreeSpinState = new[] { new ClientFreeSpinState { NumRemainingFreeSpins = 0, OriginalTotalFreeSpins = new[] { 25 }, SampleCompliantFreeSpinWagers = new[] { 500L } } },
				BalanceOfFortuneState = new[] { new BalanceOfFortuneState { BasisFreeSpinCount = 20, MoneyLeft = 1234.9m } }
			});

			Assert.True(fromBatch.BOFA[0].BScreen);
			Assert.Equal(900, fromBatch.BOFA[0].MaxChips);
			// Taken from the batch, MoneyLeft is expected as 0 even though the saved wheel holds
			// 50, so saved values are not merged in.
			Assert.Equal(0, fromBatch.BOFA[0].MoneyLeft);
			Assert.Equal(20, fromSavedWheel.BOFA[0].BasisFreeSpinCount);
			// The saved 1234.9 is expected to be truncated to 1234, not rounded to 1235.
			Assert.Equal(1234, fromSavedWheel.BOFA[0].MoneyLeft);
			// An empty DTO gives a null BOFA, not an empty array.
			Assert.Null(new State(new LionFestivalGameStateDTO()).BOFA);
		}
	}
}
