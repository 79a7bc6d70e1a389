using EvvaRel.Framework;

namespace EvvaRel.Games.ForbiddenSeven
{
    /// <summary>
    /// Moves the game between its reel controller and its free-spin controller.
    /// </summary>
    public class ForbiddenSevenSpinCompleteHandler : InstantFreeSpinsSpinCompleteHandler<ForbiddenSevenSlotsSpinController, ForbiddenSevenFreeSpinController>
    {
    }
}
