/*
 * Holds the callback MetaData passes to the slots state's bonus-game check during construction.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvvaRel.Games.Velnonex
{
    static class BonusModelUpdater
    {
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        {

        }
    }
}
