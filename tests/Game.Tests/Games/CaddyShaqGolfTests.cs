/*
 * Wraps golf advance and skip DTOs in their response types and checks which fields each response
 * exposes. A swing either continues with a new move set or finishes with a game over, never both.
 * A skip reads free spins and an optional full-course bonus.
 */
using DorveRo.Network.Models.Games.CaddyShaq;
using DorveRo.Network.Models.Games.TypicalDTO;
using EvvaRel.Games.CaddyShaq;
using Xunit;

namespace Game.Tests.Games
{
	public class CaddyShaqGolfTests
	{
		[Fact]
		public void AContinuingSwingOffersTheNextMovesBestFirst()
		{
			var best = new SingleMovePackageDTO { Swing = 3 };
			var medium = new SingleMovePackageDTO { Swing = 2 };
			var worst = new SingleMovePackageDTO { Swing = 1 };
			var response = new GolfBonusAdvanceResponse(new GolfAdvanceResult2DTO
			{
				ChipsWon = 500,
				NextMoveSetOnContinue = new[] { new ByQualityMoveBreakdownDTO { Best = best, Medium = medium, Worst = worst } }
			});

			Assert.Equal(500, response.ChipsWon);
			// Only the first breakdown is read, and it is flattened into best, medium, worst
			// order.
			Assert.Equal(new[] { best, medium, worst }, response.NextMoveSet);
			// While play continues there is no game over.
			Assert.Null(response.PossibleGolfGameOver);
		}

		[Fact]
		public void AFinishingSwingCarriesTheFirstGameOverAndNoMoves()
		{
			var gameOver = new GolfGameOverDTO { FinishedGolfHole = 9, NumFreeSpinsWon = 10 };
			// Only the first game over in the array is used, and the empty second one is ignored.
			var response = new GolfBonusAdvanceResponse(new GolfAdvanceResult2DTO { PossibleGolfGameOver = new[] { gameOver, new GolfGameOverDTO() } });

			Assert.Same(gameOver, response.PossibleGolfGameOver);
			// A finishing swing offers no further moves.
			Assert.Null(response.NextMoveSet);
		}

		[Fact]
		public void SkippingTheBonusReadsTheFullCourseBonusWhenThereIsOne()
		{
			var fullCourse = new FullCourseBonusDTO { ChipsWon = 7000 };
			var skipped = new SkippedGolfBonusResponse(new GolfSkipResultDTO
			{
				FreeSpinsTriggeredHere = new FreeSpinPackageDTO { NumFreeSpins = 8, RequiredWager = 300 },
				PossibleFullCourseBonus = new[] { fullCourse }
			});
			// Without a full-course bonus array, PlayForFullCourse is null and ChipsBonus falls
			// back to 0, while the follow-on play stays available.
			var withoutBonus = new SkippedGolfBonusResponse(new GolfSkipResultDTO { FollowingPlayToCourseCompletion = new PlayToCourseCompletionDTO() });

			Assert.Equal(8, skipped.NumFreeSpins);
			Assert.Equal(300, skipped.RequiredWager);
			Assert.Same(fullCourse, skipped.PlayForFullCourse);
			// ChipsBonus is taken from the full-course bonus's ChipsWon.
			Assert.Equal(7000, skipped.ChipsBonus);
			Assert.Null(withoutBonus.PlayForFullCourse);
			Assert.Equal(0, withoutBonus.ChipsBonus);
			Assert.NotNull(withoutBonus.FollowingPlayToCourseCompletion);
		}
	}
}
