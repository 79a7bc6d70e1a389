using EvvaRel.Framework;

namespace EvvaRel.Games.ReelChef
{
	/// <summary>
	/// Free-spin choice dialog of this game: the player picks the free spins' multiplier; the
	/// picks use the base dialog's card sound.
	/// </summary>
	public class ReelChefFSDialog : FSChoiceDialog
	{
		public override string GameBundle
		{
			get { return ConfigManager.Config.GetBundleForGame("Reelchef"); }
		}

		public override string GameMessage
		{
			get { return "CHOOSE YOUR FREE SPIN MULTIPLIER"; }
		}
	}
}
