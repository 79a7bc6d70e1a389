/*
 * Supplies the callback that MetaData hands to State.CheckBonusGame, which receives a bonus game
 * type and its data dictionary.
 */
namespace EvvaRel.Games.MirageWildlife
{
    using System.Collections.Generic;
    using EvvaRel.Framework;
    using DorveRo.MyVegas.Mobile.Network.Models.Games.GameModels;

    internal static class BonusModelUpdater
    {
        public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
        { }
    }
}
