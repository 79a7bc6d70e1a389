namespace EvvaRel.Framework
{
	using DorveRo.Network;

	/// <summary>
	/// A game endpoint that can load the game's state; the game controllers and the on-reel choice
	/// free-spin controller both answer it.
	/// </summary>
	public interface ICheatController
	{
		Transaction GetMetaData();
	}
}
