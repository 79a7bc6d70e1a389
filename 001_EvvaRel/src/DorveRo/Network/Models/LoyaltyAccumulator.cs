namespace DorveRo.Network.Models
{
	/// <summary>
	/// Tracks Banana and Fishbowl Loyalty State 
	/// </summary>
	public class LoyaltyAccumulator
	{
		public LoyaltyAccumulator() { }
		/// <summary>
		/// A fill level paired with the amount that counts as full for that meter.
		/// </summary>
		public decimal BananaFillPercent { get; set; }
		public decimal BananaLoyaltyFull { get; set; }
		
		/// <summary>
		/// True if the last spin was the last spin needed to complete a bonus meter cycle
		/// </summary>
		public bool BananaRolledOver { get; set; }

		/// <summary>
		/// The same pairing as the banana meter, kept separately for the fishbowl meter.
		/// </summary>
		public decimal FishbowlFillPercent { get; set; }
		public decimal FishbowlLoyaltyFull { get; set; }

		/// <summary>
		/// True if the last spin was the last spin needed to complete a bonus meter cycle
		/// </summary>
		public bool FishbowlRolledOver { get; set; }

		/// <summary>
		/// The number of loyalty awarded on the last spin
		/// </summary>
		public int LoyaltyAwarded { get; set; }
	}
}
