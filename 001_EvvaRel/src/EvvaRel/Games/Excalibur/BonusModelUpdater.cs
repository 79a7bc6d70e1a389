/*
 * Applies bonus data from the server to the shared game metadata and decides what launches next.
 * The bonus type is matched without regard to case.
 */
using System.Collections.Generic;
using System.Linq;

using DorveRo.Network;
using DorveRo.Network.Models.Games.BonusGameModels.WG_13_001;
using UnityEngine;

namespace EvvaRel.Games.Excalibur
{
    internal static class BonusModelUpdater
    {
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
            // The cast assumes the current metadata is this MetaData type. Any other type throws
            // InvalidCastException.
            MetaData md = (MetaData)GameManager.GetInstance().GetMetaData();

            switch (bonusGameType.ToLowerInvariant())
            {
                case "excalibur_wheelbonus":
                    md.WheelBonusState.Update(bonusGameData);
                    // With no future wheel entries, the leftover money is settled through
                    // SetRemainderBonusGame instead of launching a game. Otherwise the wheel game
                    // is queued to launch.
                    if (!md.WheelBonusState.Future.Any())
                    {
                        md.SetRemainderBonusGame(md.WheelBonusState.MoneyLeft.AsLong());
                    }
                    else
                    {
                        md.GameToLaunch = md.WheelBonusState.Type;
                    }
                    break;

                case "excalibur_pickbonus":
                    md.PickBonusState.Update(bonusGameData);
                    md.GameToLaunch = md.PickBonusState.Type;
                    break;

                default:
                    System.Diagnostics.Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
                    break;
            }
        }
    }
}
