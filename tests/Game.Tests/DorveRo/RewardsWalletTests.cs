/*
 * Drives RewardsManager's wallet request against a fake IRewardsServer that answers at once. It
 * checks how purchased rewards are sorted into wallet sections and what a failed fetch leaves
 * behind. Because the fake calls back synchronously, each request has finished by the time it
 * returns, so the assertions need no engine loop waits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorveRo.Network.Models.Purchases;
using DorveRo.Rewards;
using UnityEngine;
using Xunit;

namespace Game.Tests.DorveRo
{
	[Collection("EngineLoop")]
	public class RewardsWalletTests
	{
		/// <summary>
		/// Answers the wallet request from the rewards it is given, or fails when given none.
		/// </summary>
		class WalletServer : IRewardsServer
		{
			/// <summary>
			/// Null makes the wallet call fail; every other call always fails, since the test uses
			/// only the wallet.
			/// </summary>
			public IList<IPurchasedReward> Rewards;

			public void Rewards_GetPurchasedRewards(Action<IList<IPurchasedReward>> successCallback, Action failureCallback)
			{
				if (Rewards == null) failureCallback(); else successCallback(Rewards);
			}

			public void Rewards_GetDetailsForReward(int rewardId, Action<IAvailableRewardDetails> successCallback, Action failureCallback) { failureCallback(); }
			public void Rewards_GetAvailable(Vector2? location, Action<IList<IAvailableReward>> successCallback, Action failureCallback) { failureCallback(); }
			public void Rewards_GetRewardPartnerRestrictions(Action<IList<IRewardRestriction>> successCallback, Action failureCallback) { failureCallback(); }
			public void Rewards_PurchaseReward(int rewardId, string firstName, string lastName, string email, Action<IPurchasedReward> successCallback, Func<IRewardPurchaseErrorResponse, bool> failureCallback) { failureCallback(null); }
			public void Rewards_CancelReward(int transactionId, Action<decimal> successCallback, Action failureCallback) { failureCallback(); }
			public void Rewards_GetPropertyData(Vector2? location, Action<IList<IRewardPropertyData>> successCallback, Action failureCallback) { failureCallback(); }
		}

		[Fact]
		public void TheWalletSortsPurchasesIntoSectionsAndAFailedFetchEmptiesIt()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "dorvero-rewards-" + Guid.NewGuid() + ".txt"));
			// One reward for each flag combination. Plain is pending, then redeemed, expired, and
			// canceled, which is expected under refunded. Redeemed plus refunded also ends under
			// refunded.
			var server = new WalletServer
			{
				Rewards = new List<IPurchasedReward>
				{
					new PurchasedReward { TransactionId = 1 },
					new PurchasedReward { TransactionId = 2, IsRedeemed = true },
					new PurchasedReward { TransactionId = 3, IsExpired = true },
					new PurchasedReward { TransactionId = 4, IsCanceled = true },
					new PurchasedReward { TransactionId = 5, IsRedeemed = true, IsRefunded = true },
				}
			};
			// A shared singleton: its ready handler is removed in finally, so later fetches do not
			// reach this test's counter.
			RewardsManager rewards = Singleton<RewardsManager>.Instance;
			rewards.RewardServer = server;
			int ready = 0;
			RewardsManager.PurchasedRewardsDataReadyHandler onReady = () => ready++;
			rewards.PurchasedRewardsDataReady += onReady;
			try
			{
				rewards.RequestRewardsWalletFromServer();

				Assert.Equal(1, ready);
				Assert.False(rewards.IsWaitingOnRewardsWalletRequest);
				Func<string, int[]> ids = name => rewards.Wallet.getSectionByName(name).rewards.Select(r => r.TransactionId).ToArray();
				Assert.Equal(new[] { 1 }, ids("REWARDS_WALLET_PENDING"));
				Assert.Equal(new[] { 2 }, ids("REWARDS_WALLET_REDEEMED"));
				Assert.Equal(new[] { 3 }, ids("REWARDS_WALLET_EXPIRED"));
				Assert.Equal(new[] { 4, 5 }, ids("REWARDS_WALLET_REFUNDED"));
				// After a fill the wallet opens on the pending section.
				Assert.Equal("REWARDS_WALLET_PENDING", rewards.Wallet.currentSection.name);

				// This fetch fails: the ready count stays at 1 and the current section is left
				// empty.
				server.Rewards = null;
				rewards.RequestRewardsWalletFromServer();

				Assert.Equal(1, ready);
				Assert.True(rewards.Wallet.currentSection.isEmpty());
				// A section name the wallet does not know gives null.
				Assert.Null(rewards.Wallet.getSectionByName("NO_SUCH_SECTION"));
			}
			finally
			{
				rewards.PurchasedRewardsDataReady -= onReady;
			}
		}
	}
}
