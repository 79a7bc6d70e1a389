/*
 * Parses a JourneyStateResponse holding the active challenge id and the list of ChallengeProgress
 * entries, then lets callers replace or append entries in place. Parsing requires
 * ActiveChallengeId and Challenges, while ChallengeTotal is optional. UpdateProgress and
 * AddNewChallenge change the Challenges list of the object they are called on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models.Challenges;
using UnityEngine;

namespace DorveRo.Network.DtoExtensions.Strip
{
    public static class JourneyResponseDtoExtensions
    {
        private const string ActiveChallengeIdKey = "ActiveChallengeId";
        private const string ChallengeTotalKey = "ChallengeTotal";
        private const string ChallengesKey = "Challenges";

        private static readonly List<string> MandatoryKeys = new List<string>
        {
            ActiveChallengeIdKey,
            ChallengesKey
        };

        public static JourneyStateResponse UpdateFromDictionary(this JourneyStateResponse journeyStateResponse, IDictionary<string, object> dictionary)
        {
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(JourneyStateResponse)))
            {
                return journeyStateResponse;
            }

            journeyStateResponse = new JourneyStateResponse
            {
                ActiveChallengeId = dictionary.GetInt(ActiveChallengeIdKey),
                ChallengeTotal = dictionary.ContainsKey(ChallengeTotalKey) ? dictionary.GetInt(ChallengeTotalKey) : 121,
                Challenges = dictionary.GetList(ChallengesKey).Select(entry =>
                    entry == null ? null : new ChallengeProgress().UpdateFromDictionary(entry as IDictionary<string, object>)).ToList()
            };

            return journeyStateResponse;
        }

        public static void UpdateProgress(this JourneyStateResponse journeyStateResponse, int index,
            ChallengeProgress newProgress)
        {
            // The index is a position in Challenges, not a ChallengeId. An index at or past the
            // end is logged and ignored, and the list is left unchanged.
            if (index >= journeyStateResponse.Challenges.Count)
            {
                Debug.LogError("Tryinng to update non existing challenge");
                return;
            }
            
            journeyStateResponse.Challenges[index] = newProgress;
        }

        public static void AddNewChallenge(this JourneyStateResponse journeyStateResponse, ChallengeProgress newChallenge)
        {
            // The new challenge is appended at the end, so it takes index Count-1 for later
            // UpdateProgress calls.
            journeyStateResponse.Challenges.Add(newChallenge);
        }
    }
}
