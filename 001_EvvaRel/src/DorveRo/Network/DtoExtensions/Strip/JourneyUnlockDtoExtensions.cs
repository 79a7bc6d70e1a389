/*
 * Parses a JourneyUnlock leniently, giving each absent key a default instead of failing: dates
 * become default(DateTime), UnlockLevel 0, Unlocked false and Name null.
 */
using System;
using System.Collections.Generic;
using DorveRo.Network.Models.Challenges;

namespace DorveRo.Network.DtoExtensions.Strip
{
    public static class JourneyUnlockDtoExtensions
    {
        private const string LockDateKey = "LockDate";
        private const string UnlockDateKey = "UnlockDate";
        private const string UnlockLevelKey = "UnlockLevel";
        private const string UnlockedKey = "Unlocked";
        private const string NameKey = "Name";

        public static JourneyUnlock UpdateFromDictionary(this JourneyUnlock journeyUnlock, IDictionary<string, object> dictionary)
        {
            // A null dictionary returns the receiver unchanged. Callers that pass a fresh
            // JourneyUnlock then get one holding those same defaults.
            if (dictionary == null)
            {
                return journeyUnlock;
            }

            journeyUnlock = new JourneyUnlock
            {
                LockDate = dictionary.ContainsKey(LockDateKey) ? dictionary.GetDateTime(LockDateKey) : default(DateTime),
                UnlockDate = dictionary.ContainsKey(UnlockDateKey) ? dictionary.GetDateTime(UnlockDateKey) : default(DateTime),
                UnlockLevel = dictionary.ContainsKey(UnlockLevelKey) ? dictionary.GetInt(UnlockLevelKey) : 0,
                Unlocked = dictionary.ContainsKey(UnlockedKey) ? dictionary.GetBool(UnlockedKey) : false,
                Name = dictionary.ContainsKey(NameKey) ? dictionary.GetNullableString(NameKey) : null
            };

            return journeyUnlock;
        }
    }
}
