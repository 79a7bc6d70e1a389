namespace DorveRo.Rewards
{
	using System.Collections.Generic;

	/// <summary>
	/// The player's purchased rewards, split into the sections the wallet view pages through; the
	/// view shows currentSection, which starts as the first section.
	/// </summary>
	public class Wallet
	{
		private readonly List<WalletSection> sections;

		public Wallet(List<WalletSection> sections)
		{
			this.sections = sections;
			currentSection = sections[0];
		}

		public WalletSection currentSection;

		/// <summary>
		/// Null when no section has that name.
		/// </summary>
		public WalletSection getSectionByName(string name)
		{
			return sections.Find(section => section.name == name);
		}
	}
}
