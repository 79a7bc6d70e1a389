/*
 * Routes a bonus payload to the matching bonus state on the current Glee MetaData. State and
 * SpinResult pass this method to their swipe-bonus components as the update callback.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace EvvaRel.Games.Glee
{
    internal static class BonusModelUpdater
    {
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
            MetaData metaData = (MetaData)GameManager.GetInstance().GetMetaData();
            // Lower-casing first lets any casing of the type name match. Any other type is only
            // logged, and no state changes.
            switch (bonusGameType.ToLowerInvariant())
            {
                case "glee_swipebonus":
                    metaData.SwipeBonusState.Update(bonusGameData);
                    metaData.GameToLaunch = metaData.SwipeBonusState.Type;
                    break;
                default:
                    Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
                    break;
            }
        }
    }
}
