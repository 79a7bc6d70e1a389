/*
 * Routes a bonus update by its type name, compared case-insensitively. For the wheel bonus it
 * refreshes the wheel state on the MetaData held by GameManagerBase from the raw dictionary. While
 * future pre-ending spins remain, it also makes that bonus the game to launch; any other type is
 * only logged. MetaData passes these methods to CheckBonusGame as callbacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Framework;
using DorveRo;
using DorveRo.MyVegas.Mobile;
using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;


namespace EvvaRel.Games.ValraVex
{
    static class BonusModelUpdater
    {
        
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
            var metaData = (MetaData) GameManagerBase.GetInstance().GetMetaData();
            switch (bonusGameType.ToLowerInvariant())
            {
                case "valravex_wheelbonus":
                    metaData.WheelBonusState.Update(bonusGameData);

                    // An empty FuturePreEndingSpins array leaves GameToLaunch as it was.
                    if (metaData.WheelBonusState.SpinData.FuturePreEndingSpins.Length > 0)
                        metaData.GameToLaunch = metaData.WheelBonusState.Type;
                    break;

                default:
                    Trace.TraceError("Unable to update bonus ame state of unknown type[" + bonusGameType + "]");
                    break;
            }
        }

        public static void ActivateAndInitFreeSpins(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
         
        }
    }
}
