/*
 * Builds RespinResult from hand-made respin DTOs and checks how it picks each reel's symbols and
 * padding, sums the payout and counts the extra respins that new jacks grant.
 */
using System.Collections.Generic;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.Beanstalk;
using EvvaRel.Games.Beanstalk;
using Xunit;

namespace Game.Tests.Games
{
	public class BeanstalkRespinTests
	{
		[Fact]
		public void ARespinShowsEachReelsFirstStepAndPaysItsCreditsDelta()
		{
			var result = new RespinResult(new ReelSpinDTO_Respin
			{
				Common = new Common { Balances = new Balances { Deltas = new List<Balances.Delta>
				{
					new Balances.Delta { CurrencyType = DeltaCurrencyType.Experience, Amount = 9 },
					new Balances.Delta { CurrencyType = DeltaCurrencyType.Credits, Amount = 1500 }
				} } },
				PReelsBySymbolIndex = new[] { new[] { new[] { 4, 5, 6 }, new[] { 7, 7, 7 } }, new int[0][] },
				PSpinResultPaddingBefore = new[] { new[] { new[] { 1 } }, new int[0][] }
			});

			// Reel 0 shows only its first step [4,5,6]. Reel 1 has no steps, so it gets an empty
			// symbol array and a padding of [0].
			Assert.Equal(new[] { new[] { 4, 5, 6 }, new int[0] }, result.ReelsBySymbolIndex);
			Assert.Equal(new[] { new[] { 1 }, new[] { 0 } }, result.SpinResultPaddingBefore);
			// Only the Credits delta counts, so the experience amount of 9 is left out. With no
			// deltas the payout is 0.
			Assert.Equal(1500, result.TotalPayout);
			Assert.Equal(0, new RespinResult(new ReelSpinDTO_Respin { Common = new Common { Balances = new Balances { Deltas = new List<Balances.Delta>() } } }).TotalPayout);
		}

		[Fact]
		public void NewJacksGiveOneRespinPerRowBelowTheTopLeftmostFirst()
		{
			var leftMost = new JackStatusDTO { ReelIndex = 0, RowIndex = 0 };
			var other = new JackStatusDTO { ReelIndex = 3, RowIndex = 2 };
			var result = new RespinResult(new ReelSpinDTO_Respin
			{
				ReelSpinEvents = new[] { new ReelSpinEventDTO_Respin { RespinTriggerInstant = new[] { new RespinModeTriggerDTO { LeftMost = leftMost, Others = new[] { other } } } } }
			});

			// The left-most jack comes first, followed by the others in order.
			Assert.Equal(new[] { leftMost, other }, result.CheckExtraJacks());
			// Jacks at rows 0 and 2 are expected to give four respins in total, and a spin with no
			// events gives none.
			Assert.Equal(4, result.CheckExtraRespins());
			Assert.Equal(0, new RespinResult(new ReelSpinDTO_Respin { ReelSpinEvents = new ReelSpinEventDTO_Respin[0] }).CheckExtraRespins());
		}
	}
}
