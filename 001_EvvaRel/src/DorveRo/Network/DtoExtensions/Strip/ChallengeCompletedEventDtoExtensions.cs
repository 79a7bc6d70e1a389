/*
 * Builds a ChallengeCompletedEvent from a loosely typed server dictionary, and hands the nested
 * ChallengeProgress entry to that type's own parser.
 */
using System.Collections.Generic;
using DorveRo.Network.Models.Challenges;
using DorveRo.Network.Models.ServerEvents;

namespace DorveRo.Network.DtoExtensions.Strip
{
    public static class ChallengeCompletedEventDtoExtensions
    {
        private const string ChallengeProgressKey = "ChallengeProgress";

        private static readonly List<string> MandatoryKeys = new List<string>
        {
            ChallengeProgressKey
        };

        public static ChallengeCompletedEvent UpdateFromDictionary(this ChallengeCompletedEvent challengeCompletedEvent, IDictionary<string, object> dictionary)
        {
            // When DtoUtils.IsDictionaryValid rejects the dictionary against MandatoryKeys, the
            // passed-in instance comes back untouched. Otherwise a new instance replaces it, so
            // callers must use the return value.
            if (!DtoUtils.IsDictionaryValid(dictionary, MandatoryKeys, typeof(ChallengeCompletedEvent)))
            {
                return challengeCompletedEvent;
            }

            challengeCompletedEvent = new ChallengeCompletedEvent
            {
                ChallengeProgress = new ChallengeProgress().UpdateFromDictionary(dictionary.GetObjectDictionary(ChallengeProgressKey))
            };

            return challengeCompletedEvent;
        }
    }
}
