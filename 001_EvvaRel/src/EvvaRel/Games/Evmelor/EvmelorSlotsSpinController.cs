using EvvaRel.Framework;

namespace EvvaRel.Games.Evmelor
{
	/// <summary>
	/// The game's normal reel spins, as the framework's slots spin controller runs them.
	/// </summary>
	public class EvmelorSlotsSpinController : SlotsSpinController
	{
	}
}
