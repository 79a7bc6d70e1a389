namespace EvvaRel.Games.CaddyShaq
{
	/// <summary>
	/// Works out what a free-spin round has won from the player's credits: the balance when the
	/// round began is kept, and the win shown is what the balance has grown by since.
	/// </summary>
	public class DisplayTotalCalculator
	{
		private readonly long startCredits;

		public DisplayTotalCalculator(long startCredits, string gameName)
		{
			this.startCredits = startCredits;
			GameName = gameName;
		}

		public string GameName { get; private set; }

		public long GetDisplayValue(long currentCredits)
		{
			return currentCredits - startCredits;
		}
	}
}
