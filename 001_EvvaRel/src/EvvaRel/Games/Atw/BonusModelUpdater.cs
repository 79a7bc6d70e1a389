/*
 * Applies a bonus-game activation, named by type, to the Atw MetaData held by GameManagerBase.
 * Only the hog bonus type changes it, refreshing HogBonusState and pointing GameToLaunch at that
 * bonus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;

namespace EvvaRel.Games.Atw
{
    internal static class BonusModelUpdater
    {
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
            var metaData = (MetaData) GameManagerBase.GetInstance().GetMetaData();
            // Matching ignores case. Free spin state is accepted without effect, and any other
            // name is only logged.
            switch (bonusGameType.ToLowerInvariant())
            {
                case "atw_hogbonus":
                    metaData.HogBonusState.Update(bonusGameData);
                    metaData.GameToLaunch = metaData.HogBonusState.Type;
                    break;
                case "freespinstate":
                    break;
                default:
                    Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
                    break;
            }
        }
    }
}
