namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// The common form of a pick match game (see ProgressivePickGameModelTranslator): the pick game
	/// with match sets counted per round and per game.
	/// </summary>
	public class GE2PickMatchGameModelStrategy : AModelStrategy, IGE2PickGameModelStrategy
	{
		public MatchGameInfo PickGameInfo { get; set; }
		public MatchRoundInfo[] PickRounds { get; set; }

		public PickGameInfo GetPickGameInfo()
		{
			return PickGameInfo;
		}

		public PickRoundInfo[] GetPickRounds()
		{
			return PickRounds;
		}

		public PickDefinition[] GetPicks(int currentRound)
		{
			return PickRounds[currentRound].Picks;
		}
	}
}
