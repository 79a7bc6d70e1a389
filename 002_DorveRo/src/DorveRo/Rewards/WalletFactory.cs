namespace DorveRo.Rewards
{
	using System.Collections.Generic;

	/// <summary>
	/// Sorts purchased rewards into the wallet's sections: redeemed, expired and refunded (or
	/// cancelled) rewards each go to their own section, every other reward is pending.
	/// </summary>
	public static class WalletFactory
	{
		public const string PendingSection = "REWARDS_WALLET_PENDING";
		public const string RedeemedSection = "REWARDS_WALLET_REDEEMED";
		public const string ExpiredSection = "REWARDS_WALLET_EXPIRED";
		public const string RefundedSection = "REWARDS_WALLET_REFUNDED";

		public static Wallet create(IList<IPurchasedReward> rewards)
		{
			WalletSection pending = new WalletSection(PendingSection);
			WalletSection redeemed = new WalletSection(RedeemedSection);
			WalletSection expired = new WalletSection(ExpiredSection);
			WalletSection refunded = new WalletSection(RefundedSection);

			foreach (IPurchasedReward reward in rewards)
			{
				if (reward.IsRefunded || reward.IsCanceled)
				{
					refunded.rewards.Add(reward);
				}
				else if (reward.IsRedeemed)
				{
					redeemed.rewards.Add(reward);
				}
				else if (reward.IsExpired)
				{
					expired.rewards.Add(reward);
				}
				else
				{
					pending.rewards.Add(reward);
				}
			}
			return new Wallet(new List<WalletSection> { pending, redeemed, expired, refunded });
		}
	}
}
