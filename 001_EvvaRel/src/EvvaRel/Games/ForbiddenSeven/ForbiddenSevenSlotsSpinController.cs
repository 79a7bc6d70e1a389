using EvvaRel.Framework;

namespace EvvaRel.Games.ForbiddenSeven
{
    /// <summary>
    /// The game's normal reel spins, as the framework's slots spin controller runs them.
    /// </summary>
    public class ForbiddenSevenSlotsSpinController : SlotsSpinController
    {
    }
}
