/*
 * Parses a ChallengeProgress from a server dictionary and formats its display name from a
 * localized zone title and an in-zone index. UpdateFromDictionary requires all twelve keys in
 * MandatoryKeys, builds a fresh object, and parses each CurrentGoals entry with the GoalProgress
 * parser. The name helpers come in string and ChallengeProgress overloads. The object overloads
 * read ChallengeTitleLocKey and ZoneChallengeIndex and pass them to the string overloads, whose
 * results GetFullChallengeName joins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models.Challenges;

namespace DorveRo.Network.DtoExtensions.Strip
{
    public static class ChallengeProgressDtoExtensions
    {
        private const string ZoneChallengeIndexKey = "ZoneChallengeIndex";
        private const string ChallengeIdKey = "ChallengeId";
        private const string ZoneKey = "Zone";
        private const string ZoneLocKeyKey = "ZoneLocKey";
        private const string CompletedStarsKey = "CompletedStars";
        private const string ChallengeTitleLocKeyKey = "ChallengeTitleLocKey";
        private const string GoalRelationshipKey = "GoalRelationship";
        private const string ChipAwardKey = "ChipAward";
        private const string LoyaltyAwardKey = "LoyaltyAward";
        private const string SkipIapKey = "SkipIap";
        private const string PlayerCanActivateKey = "PlayerCanActivate";
        private const string CurrentGoalsKey = "CurrentGoals";

        private static readonly List<string> MandatoryKeys = new List<string>
        {
            ZoneChallengeIndexKey,
            ChallengeIdKey,
            ZoneKey,
            ZoneLocKeyKey,
            CompletedStarsKey,
            ChallengeTitleLocKeyKey,
            GoalRelationshipKey,
            ChipAwardKey,
            LoyaltyAwardKey,
            SkipIapKey,
            PlayerCanActivateKey,
            CurrentGoalsKey
        };

        public static ChallengeProgress UpdateFromDictionary(this ChallengeProgress challengeProgress, IDictionary<string, object> dictionary)
        {
            // A rejected dictionary returns the receiver unchanged. A valid one yields a new
            // object, so the receiver itself is never modified.
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(ChallengeProgress)))
            {
                return challengeProgress;
            }

            challengeProgress = new ChallengeProgress
            {
                ZoneChallengeIndex = dictionary.GetString(ZoneChallengeIndexKey),
                ChallengeId = dictionary.GetInt(ChallengeIdKey),
                Zone = dictionary.GetInt(ZoneKey),
                ZoneLocKey = dictionary.GetString(ZoneLocKeyKey),
                CompletedStars = dictionary.GetInt(CompletedStarsKey),
                ChallengeTitleLocKey = dictionary.GetString(ChallengeTitleLocKeyKey),
                GoalRelationship = dictionary.GetString(GoalRelationshipKey),
                ChipAward = dictionary.GetInt(ChipAwardKey),
                LoyaltyAward = dictionary.GetInt(LoyaltyAwardKey),
                SkipIap = dictionary.GetString(SkipIapKey),
                PlayerCanActivate = dictionary.GetBool(PlayerCanActivateKey),
                CurrentGoals = dictionary.GetList(CurrentGoalsKey).Select(entry =>
                    entry == null ? null : new GoalProgress().UpdateFromDictionary(entry as IDictionary<string, object>)).ToList()
            };

            return challengeProgress;
        }

        public static string GetFullChallengeName(this ChallengeProgress challengeProgress)
        {
            return challengeProgress.GetFullChallengeName(challengeProgress.ChallengeTitleLocKey, challengeProgress.ZoneChallengeIndex);
        }

        public static string GetChallengeStreetName(this string challengeTitleLocalizationKey)
        {
            // Looks up STRIP_ZONE_ plus the key and upper-cases the result with the current
            // culture. For example, key DOWNTOWN looks up STRIP_ZONE_DOWNTOWN.
            return Language.Get("STRIP_ZONE_" + challengeTitleLocalizationKey).ToUpper();
        }

        public static string GetChallengeStreetName(this ChallengeProgress challengeProgress)
        {
            return GetChallengeStreetName(challengeProgress.ChallengeTitleLocKey);
        }

        public static string GetChallengeStreetNumber(this string zoneChallengeId)
        {
            // Example: index "7" gives " #7", with a leading space.
            return " #" + zoneChallengeId;
        }

        public static string GetChallengeStreetNumber(this ChallengeProgress challengeProgress)
        {
            return GetChallengeStreetNumber(challengeProgress.ZoneChallengeIndex);
        }

        /// <summary>
        /// Only the two string arguments are read, not the receiver's fields. For example, "7" and
        /// a title that localizes to Alpha give " #7 ALPHA".
        /// </summary>
        public static string GetFullChallengeName(this ChallengeProgress challengeProgress, string challengeTitleLocalizationKey, string zoneChallengeId)
        {
            return GetChallengeStreetNumber(zoneChallengeId) + " " + GetChallengeStreetName(challengeTitleLocalizationKey);
        }

    }
}
