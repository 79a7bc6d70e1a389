/*
 * Passes a bonus-game payload to the matching bonus state on the shared game metadata, refreshes
 * that state from it and records that bonus as the game to launch next. A type that matches no
 * case is only traced as an error, and nothing is changed.
 */
namespace EvvaRel.Games.Frontier {
    using System;
    using System.Diagnostics;

    using System.Collections.Generic;


    static class BonusModelUpdater {
        static Dictionary<string, int> evp;

        public static void ActivateAndInitBonus (string bonusGameType, IDictionary<string, object> bonusGameData) {
            var metaData = (MetaData)GameManager.GetInstance ().GetMetaData ();

            // The type is lowercased first, so matching ignores case. A null type throws here
            // before any state is touched.
            switch (bonusGameType.ToLowerInvariant ()) {
            case "frontier_hilobonus":
                metaData.HiloBonusState.Update (bonusGameData);
                metaData.GameToLaunch = metaData.HiloBonusState.Type;
                break;

            case "frontier_pickbonus":
                metaData.PickBonusState.Update (bonusGameData);
                metaData.GameToLaunch = metaData.PickBonusState.Type;
                break;

            default:
                Trace.TraceError ("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
                break;
            }
        }
    }
}
