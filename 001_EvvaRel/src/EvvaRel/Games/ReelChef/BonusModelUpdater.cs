/*
 * Applies a bonus payload from the server to the registered ReelChef metadata and points
 * GameToLaunch at that bonus game's Type. It is the callback that the spin-result and state
 * components receive, so bonuses found at start-up and bonuses found after a spin follow the same
 * path.
 */
using System.Collections.Generic;
using DorveRo.Network;
using System.Diagnostics;
using DorveRo.Network.Models.Games.Tiberius;

namespace EvvaRel.Games.ReelChef
{
    internal static class BonusModelUpdater
    {
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
            var metaData = (MetaData)GameManager.GetInstance().GetMetaData();

            // Matching ignores case, so bonusGameType must not be null. Each branch updates the
            // bonus state first and then copies its Type.
            switch (bonusGameType.ToLowerInvariant())
            {
                case "reelchef_pickbonus":
                    metaData.PickBonusState.Update(bonusGameData);
                    metaData.GameToLaunch = metaData.PickBonusState.Type;
                    break;
                case "reelchef_wheelbonus":
                    metaData.WheelBonusState.Update(bonusGameData);
                    metaData.GameToLaunch = metaData.WheelBonusState.Type;
                    break;
                // For an unknown type only an error is traced. The metadata and GameToLaunch are
                // left as they were.
                default:
                    Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
                    break;
            }
        }
    }
}
