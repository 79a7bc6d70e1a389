/*
 * Checks how a HiLo play result DTO becomes an advance response. A continuing flip reports its
 * flipped value and award with no game over. A finished game reports a HiLoBonusGameOver built
 * from the rows of past flips and the prize.
 */
using DorveRo.Network.Models.Games.Frontier;
using EvvaRel.Games.Frontier;
using Xunit;

namespace Game.Tests.Games
{
	public class FrontierHiLoTests
	{
		[Fact]
		public void AFlipThatContinuesPaysItsFirstAwardAndHasNoGameOver()
		{
			var response = new HiLoBonusAdvanceResponse(new HiLoPlayResultDTO { ActualValueFlipped = 9, AwardedForSuccessfulFlip = new[] { 250, 999 } });

			Assert.Equal(9, response.ActualValueFlipped);
			// Only the first award, 250, is used and 999 is ignored; an empty award array gives 0.
			Assert.Equal(250, response.AwardForSuccessfulFlip);
			Assert.Null(response.GameOver);
			Assert.Equal(0, new HiLoBonusAdvanceResponse(new HiLoPlayResultDTO { AwardedForSuccessfulFlip = new int[0] }).AwardForSuccessfulFlip);
		}

		[Fact]
		public void AFlipThatEndsTheGameTotalsThePaidColumnAndThePrize()
		{
			var response = new HiLoBonusAdvanceResponse(new HiLoPlayResultDTO
			{
				GameOver = new[]
				{
					new HiLoGameOverDTO
					{
						Won = true,
						PossibleGameOverPrize = new[] { 50 },
						PastShownActualHighPaid = new[] { new[] { 3, 7, 1, 100 }, new[] { 7, 2, 0, 250 } }
					}
				}
			});

			HiLoBonusGameOver gameOver = response.GameOver;
			Assert.True(gameOver.won);
			// Column 3 of each row is summed with the prize: 100 + 250 + 50 = 400.
			Assert.Equal(400, gameOver.totalWon);
			// Column 2 read as 1 or 0 gives the decisions, and column 1 gives the actual values 7
			// and 2.
			Assert.Equal(new[] { true, false }, gameOver.PastDecisions);
			Assert.Equal(new[] { 7, 2 }, gameOver.PastActuals);
		}
	}
}
