// Stands in for the game server's bonus rounds (see BonusGames.cs): each account's round in play in a game (Frontier,
// Glee, Panda, Valralin, ValraVex, ChinaMystery, LionFestival, and the pick and wheel rounds of Rounds.cs), kept
// beside its GamePlay.
using System.Runtime.CompilerServices;

namespace GameServer
{
	public static class HeldRounds
	{
		/// <summary>The round of kind T the account is playing in a game, or null.</summary>
		public static T Of<T>(GamePlay play) where T : class
		{
			object round;
			return Table.TryGetValue(play, out round) ? round as T : null;
		}

		public static void Start(GamePlay play, object round) { Table.AddOrUpdate(play, round); }

		public static void End(GamePlay play) { Table.Remove(play); }

		static readonly ConditionalWeakTable<GamePlay, object> Table = new ConditionalWeakTable<GamePlay, object>();
	}
}
