// Stands in for the game server's CrystalPlanet rounds (see BonusGames.cs), so far only their part of a spin:
// the lists the game's reel-spin event carries whenever one is sent (its accumulated symbols, dig bonus planet
// choice and sector bonus (DorveRo.Network.Models.Games.CrystalPlanet's ReelSpinEventDTO_Paid and _Free)), and
// that its free spins come from its own rounds, not from scatters. The rounds themselves are not served yet.
namespace GameServer
{
	public sealed class CrystalPlanetBonus : BonusGame
	{
		public override string[] Games { get { return new[] { "crystalplanet" }; } }

		public override string[] EventLists { get { return new[] { "AccumulatedSymbols", "DigBonusPlanetChoiceTriggered", "SectorBonusTriggered" }; } }

		public override bool ScatterFreeSpins { get { return false; } }
	}
}
