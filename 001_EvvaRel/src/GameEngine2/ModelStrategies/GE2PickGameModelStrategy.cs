namespace GameEngine2.ModelStrategies
{
	/// <summary>
	/// The common form of a pick game that each game's pick model strategy translates its server
	/// response into (see GoosePickGameModelTranslator, DragonsWealthPickGameModelTranslator).
	/// </summary>
	public class GE2PickGameModelStrategy : AModelStrategy, IGE2PickGameModelStrategy
	{
		public PickGameInfo PickGameInfo { get; set; }
		public PickRoundInfo[] PickRounds { get; set; }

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
