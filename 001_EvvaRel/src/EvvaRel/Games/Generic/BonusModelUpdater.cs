using System.Collections.Generic;

namespace EvvaRel.Games.Generic
{
    /// <summary>
    /// Starts a bonus of a generic game (Luxor, MonsterManiacs, PiratesCove) from its triggered or
    /// saved data: the bonus state of that type takes the data and becomes the game to launch.
    /// </summary>
    internal static class BonusModelUpdater
    {
        /// <summary>
        /// bonusGameType is the configured bonus game name; an unknown name is only traced.
        /// </summary>
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
            MetaData md = (MetaData)GameManager.GetInstance().GetMetaData();

            if (md.PickBonusState != null && string.Equals(bonusGameType, md.PickBonusState.Type, System.StringComparison.OrdinalIgnoreCase))
            {
                md.PickBonusState.Update(bonusGameData);
                md.GameToLaunch = md.PickBonusState.Type;
            }
            else if (md.WheelBonusState != null && string.Equals(bonusGameType, md.WheelBonusState.Type, System.StringComparison.OrdinalIgnoreCase))
            {
                md.WheelBonusState.Update(bonusGameData);
                md.GameToLaunch = md.WheelBonusState.Type;
            }
            else if (md.RingBonusState != null && string.Equals(bonusGameType, md.RingBonusState.Type, System.StringComparison.OrdinalIgnoreCase))
            {
                md.RingBonusState.Update(bonusGameData);
                md.GameToLaunch = md.RingBonusState.Type;
            }
            else
            {
                System.Diagnostics.Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
            }
        }
    }
}
