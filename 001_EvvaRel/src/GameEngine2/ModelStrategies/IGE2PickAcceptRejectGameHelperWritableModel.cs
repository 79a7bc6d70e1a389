namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// Read and write access to the offer state of an accept/reject pick game.
	/// </summary>
	public interface IGE2PickAcceptRejectGameHelperWritableModel
	{
		/// <summary>
		/// The parameter is named matchesRemaining although it sets the offers remaining.
		/// </summary>
		int GetTotalOffersRemaining();
		void SetTotalOffersRemaining(int matchesRemaining);
	}
}
