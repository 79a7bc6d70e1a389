using EvvaRel.Framework;

namespace EvvaRel.Games.Evmelor
{
	/// <summary>
	/// Moves the game between its reel controller and its free-spin controller.
	/// </summary>
	public class EvmelorSpinCompleteHandler : InstantFreeSpinsSpinCompleteHandler<EvmelorSlotsSpinController, EvmelorFreeSpinController>
	{
	}
}
