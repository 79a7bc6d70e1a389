namespace DorveRo.MyVegas.Mobile.Meta.Progressive
{
	/// <summary>
	/// MaxType is a count placed after the real types and is not a real type itself.
	/// </summary>
	public enum ProgressiveType
	{
		SingleJackpot = 0,
		MultiLevel,
		NoJackpot,
		MaxType,
		// Other names the callers use for the single-jackpot type.
		Simple = SingleJackpot,
		Single = SingleJackpot
	}
}
