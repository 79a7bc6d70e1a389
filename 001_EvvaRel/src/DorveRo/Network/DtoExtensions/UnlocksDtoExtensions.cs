/*
 * Parses the Unlocks payload, requiring all four keys, and answers whether a game name is among
 * the unlocked games.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models;

namespace DorveRo.Network.DtoExtensions
{
    public static class UnlocksDtoExtensions
    {
        private const string GamesKey = "Games";
        private const string LineBetsKey = "LineBets";
        private const string AutospinsKey = "Autospins";
        private const string StripKey = "Strip";

        private static readonly List<string> MandatoryKeys = new List<string>
        {
            GamesKey,
            LineBetsKey,
            AutospinsKey,
            StripKey
        };

        public static Unlocks UpdateFromDictionary(this Unlocks unlocks, IDictionary<string, object> dictionary)
        {
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(Unlocks)))
            {
                return unlocks;
            }

            // Each list element is converted with AsString, AsDecimal or AsInt. A valid dictionary
            // always yields a new Unlocks, while an invalid one returns the receiver.
            unlocks = new Unlocks
            {
                Games = dictionary.GetEnumerable(GamesKey).Select(x => x.AsString()).ToList(),
                LineBets = dictionary.GetEnumerable(LineBetsKey).Select(x => x.AsDecimal()).ToList(),
                Autospins = dictionary.GetEnumerable(AutospinsKey).Select(x => x.AsInt()).ToList(),
                Strip = dictionary.GetBool(StripKey)
            };

            return unlocks;
        }

        public static bool IsGameUnlocked(this Unlocks unlocks, string gameName)
        {
            // List.Contains gives an exact, case-sensitive match, so a name that differs only in
            // case is not treated as unlocked.
            return (unlocks.Games.Contains(gameName));
        }
    }
}
