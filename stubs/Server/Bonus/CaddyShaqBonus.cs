// Stands in for the game server's CaddyShaq rounds (see BonusGames.cs), so far only their part of a spin: the
// lists the game's reel-spin event carries whenever one is sent (its Shaq spins (ShaqSpinsTriggered) and golf
// bonus (GolfBonusTriggered), DorveRo.Network.Models.Games.CaddyShaq's ReelSpinEventDTO_Paid), and that its
// free spins come from its own rounds, not from scatters. The rounds themselves are not served yet.
namespace GameServer
{
	public sealed class CaddyShaqBonus : BonusGame
	{
		public override string[] Games { get { return new[] { "caddyshaq" }; } }

		public override string[] EventLists { get { return new[] { "ShaqSpinsTriggered", "GolfBonusTriggered" }; } }

		public override bool ScatterFreeSpins { get { return false; } }
	}
}
