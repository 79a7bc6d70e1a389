namespace DorveRo.Network.Models.Challenges
{
	/*
		This enum *must* match what the server returns for JourneyId, which appears to 
		be hard-coded with specific values.
	*/
	public enum JourneyId
	{
		/// <summary>
		/// default(JourneyId) is MyStrip, value 0, not None; values must match the server.
		/// </summary>
		None = -1,		// NO customer journey (in Gold Miner, uses this as normal)
		MyStrip = 0,	// LEGACY customer journey (this is the one used in Bunnies )
		Downtown = 1,	// NEXT GEN customer journey
		ShaqJourney = 2
	}
}
