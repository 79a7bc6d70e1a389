using System.Collections.Generic;
using EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel;

namespace EvvaRel.Games.SheerluckHound
{
    /// <summary>
    /// The callback passed to CheckBonusGame; this game has no extra bonus models to build.
    /// </summary>
    internal static class BonusModelUpdater
    {
        /// <summary>
        /// Bonus activation hook; this game has no bonus models to build, so nothing happens.
        /// </summary>
        /// <param name="bonusGameType"></param>
        /// <param name="bonusGameData"></param>
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        { }
    }
}
