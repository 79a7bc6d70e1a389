// Stands in for the game server's Atw rounds (see BonusGames.cs), so far only their part of a spin: the lists
// the game's reel-spin event carries whenever one is sent (its accumulated bonus symbols and hidden-object game
// (DorveRo.Network.Models.Games.Atw's ReelSpinEventDTO)), and that its free spins come from its own rounds, not
// from scatters. The rounds themselves are not served yet.
namespace GameServer
{
	public sealed class AtwBonus : BonusGame
	{
		public override string[] Games { get { return new[] { "atw" }; } }

		public override string[] EventLists { get { return new[] { "BonusAccumulatedSymbols", "HiddenObjectGameTriggered" }; } }

		public override bool ScatterFreeSpins { get { return false; } }
	}
}
