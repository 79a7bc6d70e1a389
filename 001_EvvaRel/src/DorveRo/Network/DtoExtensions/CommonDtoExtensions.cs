/*
 * Builds a Common model from a loosely typed string-keyed dictionary, such as parsed server data.
 * UpdateFromDictionary first checks the dictionary against MandatoryKeys through DtoUtils. It then
 * takes each nested section and passes it to that model's own UpdateFromDictionary extension.
 * Optional sections become null when they are absent. The two list sections are built by private
 * helpers that follow one pattern: a missing key gives null, and a present key gives a list built
 * only from the entries that are themselves dictionaries.
 */
using System.Collections.Generic;
using DorveRo.Network.DtoExtensions.Strip;
using DorveRo.Network.Models;
using UnityEngine;
using DorveRo.Network.Models.Challenges;
using DorveRo.Network.Models.Quests;
using DorveRo.Network.Models.ServerEvents;

namespace DorveRo.Network.DtoExtensions
{
    public static class CommonDtoExtensions
    {
        private const string BalancesKey = "Balances";
        private const string ChallengeProgressKey = "ChallengeProgress";
        private const string JourneySummaryKey = "JourneySummary";
        private const string UnlocksKey = "Unlocks";
        private const string IsLoyaltyAvailableKey = "IsLoyaltyAvailable";
        private const string LoyaltyAccumulatorKey = "LoyaltyAccumulator";
        private const string LevelUpEventKey = "LevelUpEvent";
        private const string ChallengeCompletedEventKey = "ChallengeCompletedEvent";
        private const string QuestStatesKey = "QuestStates";
        private const string JackpotsKey = "Jackpots3";
        private const string MysteryBoxesKey = "MysteryBoxes";
        
        /// <summary>
        /// Only these keys are checked up front; challenge progress, journey summary, the two event
        /// sections, quest states and mystery boxes may be missing and end up null.
        /// </summary>
        private static readonly List<string> MandatoryKeys = new List<string>
        {
            BalancesKey,
            UnlocksKey,
            IsLoyaltyAvailableKey,
            LoyaltyAccumulatorKey,
            JackpotsKey
        };

        /// <summary>
        /// Builds and returns a new Common rather than filling in the one passed in, so callers
        /// must use the return value. On a dictionary that fails validation, it logs an error and
        /// returns the passed-in object untouched.
        /// </summary>
        public static Common UpdateFromDictionary(this Common common, IDictionary<string, object> dictionary)
        {
            // validate the dictionary
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(Common)))
            {
                Debug.LogError($"Trying to construct a {common.GetType()} from an invalid dictionary.");
                return common;
            }
            
            // A section that is absent yields a null dictionary here, and the null checks in the
            // initializer below turn that into a null property.
            var balancesDictionary = dictionary.GetObjectDictionary(BalancesKey);
            var challengeProgressDictionary = dictionary.GetObjectDictionary(ChallengeProgressKey);
            var journeySummaryDictionary = dictionary.GetObjectDictionary(JourneySummaryKey);
            var unlocksDictionary = dictionary.GetObjectDictionary(UnlocksKey);
            var loyaltyAccumulatorDictionary = dictionary.GetObjectDictionary(LoyaltyAccumulatorKey);
            var jackpotsDictionary = dictionary.GetObjectDictionary(JackpotsKey);
            var levelUpEventDictionary = dictionary.GetObjectDictionary(LevelUpEventKey);
            var challengeCompletedEventDictionary = dictionary.GetObjectDictionary(ChallengeCompletedEventKey);

            // Reassigning the parameter leaves the caller's original instance unchanged. Balances
            // and LoyaltyAccumulator are built without a null check because their keys are in
            // MandatoryKeys.
            common = new Common
            {
                Balances = new Balances().UpdateFromDictionary(balancesDictionary),
                ChallengeProgress = challengeProgressDictionary == null ? null : new ChallengeProgress().UpdateFromDictionary(challengeProgressDictionary),
                JourneySummary = journeySummaryDictionary == null ? null : new JourneySummary().UpdateFromDictionary(journeySummaryDictionary),
                Unlocks = unlocksDictionary == null ? null : new Unlocks().UpdateFromDictionary(unlocksDictionary),
                IsLoyaltyAvailable = dictionary.GetBool(IsLoyaltyAvailableKey),
                LoyaltyAccumulator = new LoyaltyAccumulator().UpdateFromDictionary(loyaltyAccumulatorDictionary),
                LevelUpEvent = levelUpEventDictionary == null ? null : new LevelInfo().UpdateFromDictionary(levelUpEventDictionary),
                ChallengeCompletedEvent = challengeCompletedEventDictionary == null ? null : new ChallengeCompletedEvent().UpdateFromDictionary(challengeCompletedEventDictionary),
                QuestStates = ParsePlayerQuestStates(dictionary),
                Jackpots3 = jackpotsDictionary == null ? null : new JackpotInfo().UpdateFromDictionary(jackpotsDictionary),
                MysteryBoxes = ParseMysteryBoxes(dictionary)
            };

            return common;
        }


        /// <summary>
        /// Keeps a missing key apart from an empty one: no QuestStates key gives null, while a key
        /// whose value is not enumerable or holds no dictionaries gives an empty list.
        /// </summary>
        private static List<PlayerQuestState> ParsePlayerQuestStates(IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }
            
            if (dictionary.ContainsKey(QuestStatesKey))
            {
                var playerQuestStates = new List<PlayerQuestState>();
                var entriesInList = dictionary.GetEnumerable(QuestStatesKey);
                if (entriesInList != null)
                {
                    // For example, the entries [{…}, 5, {…}] yield two quest states; the number is
                    // skipped without any log.
                    foreach (var e in entriesInList)
                    {
                        // The "as" cast yields null for any entry that is not a string-keyed
                        // dictionary, which the check below uses to drop that entry.
                        var item = e as IDictionary<string, object>;
                        if (item != null)
                        {
                            playerQuestStates.Add(new PlayerQuestState().UpdateFromDictionary(item));
                        }
                    }
                }
                
                return playerQuestStates;
            }

            return null;
        }
        
        /// <summary>
        /// Same pattern as ParsePlayerQuestStates, applied to the MysteryBoxes key: null when the
        /// key is absent, otherwise a list of the dictionary entries converted to MysteryBoxNode.
        /// </summary>
        private static List<MysteryBoxNode> ParseMysteryBoxes(IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }
            
            if (dictionary.ContainsKey(MysteryBoxesKey))
            {
                var mysteryBoxes = new List<MysteryBoxNode>();
                // If the value under the key is not enumerable, the loop is skipped and an empty
                // list is still returned, so a present key never yields null.
                var entriesInList = dictionary.GetEnumerable(MysteryBoxesKey);
                if (entriesInList != null)
                {
                    foreach (var e in entriesInList)
                    {
                        var item = e as IDictionary<string, object>;
                        if (item != null)
                        {
                            mysteryBoxes.Add(new MysteryBoxNode().UpdateFromDictionary(item));
                        }
                    }
                }
                
                return mysteryBoxes;
            }

            return null;
        }
    }
}
