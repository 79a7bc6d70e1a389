/*
 * Lists pick award kinds and three pick game styles: pick, match and accept/reject.
 */
namespace GameEngine2.ModelStrategies
{
	public enum PickAwardType
	{
		Chips,
		FreeSpin,
		Multiplier,
		Pick,
		Symbol,
		Collect,
		Advance,
		Progressive,
		BonusTrigger,
		RandomEvent,
		Collectible,
		SuperSpin
	}

	public enum PickGameTypes
	{
		Pick,
		Match,
		AcceptReject
	}
}
