/*
 * Supplies pick game info, the round list and per-round pick definitions.
 */
namespace GameEngine2.ModelStrategies
{
	public interface IGE2PickGameModelStrategy
	{
		PickGameInfo GetPickGameInfo();
		PickRoundInfo[] GetPickRounds();
		PickDefinition[] GetPicks(int currentRound);
	}
}
