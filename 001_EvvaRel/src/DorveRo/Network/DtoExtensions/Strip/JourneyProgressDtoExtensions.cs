/*
 * Builds a JourneyProgress leniently: only a null dictionary is refused, and each missing key
 * leaves its field null instead of failing. The four star and node counters are each parsed by the
 * JourneyProgress.Progress parser through GetProgressFromDictionary.
 */
using System;
using System.Collections.Generic;
using DorveRo.Network.Models.Challenges;

namespace DorveRo.Network.DtoExtensions.Strip
{
    public static class JourneyProgressDtoExtensions
    {
        private const string JourneyKey = "Journey";
        private const string BronzeStarsKey = "BronzeStars";
        private const string SilverStarsKey = "SilverStars";
        private const string GoldStarsKey = "GoldStars";
        private const string NodesUnlockedKey = "NodesUnlocked";

        public static JourneyProgress UpdateFromDictionary(this JourneyProgress journeyProgress, IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return journeyProgress;
            }

            journeyProgress = new JourneyProgress
            {
                Journey = dictionary.ContainsKey(JourneyKey) ? dictionary.GetNullableString(JourneyKey) : null,
                BronzeStars = GetProgressFromDictionary(dictionary, BronzeStarsKey),
                SilverStars = GetProgressFromDictionary(dictionary, SilverStarsKey),
                GoldStars = GetProgressFromDictionary(dictionary, GoldStarsKey),
                NodesUnlocked = GetProgressFromDictionary(dictionary, NodesUnlockedKey)
            };

            return journeyProgress;
        }

        /// <summary>
        /// Returns null for a missing key, so consumers must tell an absent counter apart from one
        /// whose Current and Max are 0. If GetObjectDictionary returns null, the fresh Progress
        /// comes back holding its defaults.
        /// </summary>
        private static JourneyProgress.Progress GetProgressFromDictionary(IDictionary<string, object> dictionary, string key)
        {
            if (dictionary == null || !dictionary.ContainsKey(key))
            {
                return null;
            }

            return new JourneyProgress.Progress().UpdateFromDictionary(dictionary.GetObjectDictionary(key));
        }
    }
}
