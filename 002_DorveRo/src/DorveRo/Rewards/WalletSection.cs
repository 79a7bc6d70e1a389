namespace DorveRo.Rewards
{
	using System.Collections.Generic;

	/// <summary>
	/// One tab of the rewards wallet: its localization key as its name, and the rewards in it.
	/// </summary>
	public class WalletSection
	{
		public WalletSection(string name)
		{
			this.name = name;
			rewards = new List<IPurchasedReward>();
		}

		public string name;

		public List<IPurchasedReward> rewards;

		public bool isEmpty()
		{
			return rewards.Count == 0;
		}
	}
}
