/*
 * Describes one level: the credits and loyalty given for finishing it, its experience range from
 * ExperienceBegin to ExperienceEnd, and the VIP tier and color attached to it.
 */
namespace DorveRo.Network.Models
{
	public class LevelInfo
	{
		#region Contructors
		public LevelInfo() { }
		#endregion

		#region Properties
		public decimal CreditsAwardedForCompletion { get; set; }
		public decimal CreditsAwardedForVideoBonus { get; set; }
		public decimal LoyaltyAwardedForCompletion { get; set; }
		public decimal ExperienceBegin { get; set; }
		public decimal ExperienceEnd { get; set; }
		public int Level { get; set; }
		public int VipTier { get; set; }
		public string VipColor { get; set; }

		#endregion
	}
}
