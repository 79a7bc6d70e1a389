/*
 * Routes a bonus update, matched by type name regardless of case, into the shared Mirage MetaData.
 * The wheel bonus always becomes the game to launch. The pick bonus launches only while future
 * chip picks remain; otherwise its money left is stored as a remainder bonus. Unknown types only
 * log an error.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using DorveRo.Network;

namespace EvvaRel.Games.Mirage
{
    static class BonusModelUpdater
    {
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {
            // The cast requires that the registered metadata is a Mirage MetaData, which its
            // constructor ensures before it triggers this callback.
            MetaData md = (MetaData)GameManager.GetInstance().GetMetaData();

            switch (bonusGameType.ToLowerInvariant())
            {
                case "mirage_wheelbonus":
                    md.WheelBonusState.Update(bonusGameData);
                    md.GameToLaunch = md.WheelBonusState.Type;
                    break;
                case "mirage_pickbonus":
                    md.PickBonusState.Update(bonusGameData);
                    // An empty ChipPicksFuture means no picks are left to play, so there is
                    // nothing to launch.
                    if (md.PickBonusState.ChipPicksFuture.Any(x => true))
                        md.GameToLaunch = md.PickBonusState.Type;
                    else
                        md.SetRemainderBonusGame(md.PickBonusState.MoneyLeft.AsInt());
                    break;
                default:
                    Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
                    break;
            }
        }
    }
}
