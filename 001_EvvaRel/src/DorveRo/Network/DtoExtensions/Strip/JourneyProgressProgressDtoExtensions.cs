/*
 * Parses a JourneyProgress.Progress counter pair. Current and Max default to 0 when their key is
 * absent, and a null dictionary returns the receiver unchanged.
 */
using System;
using System.Collections.Generic;
using DorveRo.Network.Models.Challenges;

namespace DorveRo.Network.DtoExtensions.Strip
{
    public static class JourneyProgressProgressDtoExtensions
    {
        private const string CurrentKey = "Current";
        private const string MaxKey = "Max";

        public static JourneyProgress.Progress UpdateFromDictionary(this JourneyProgress.Progress progress, IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return progress;
            }

            progress = new JourneyProgress.Progress
            {
                Current = dictionary.ContainsKey(CurrentKey) ? dictionary.GetInt(CurrentKey) : 0,
                Max = dictionary.ContainsKey(MaxKey) ? dictionary.GetInt(MaxKey) : 0
            };

            return progress;
        }
    }
}
