/*
 * Builds a JourneySummary leniently from a server dictionary: every key is optional, and a missing
 * one becomes false or null rather than an error. Available journeys and per-journey progress are
 * parsed element by element with the JourneyUnlock and JourneyProgress parsers. The active
 * challenge goes through the strict ChallengeProgress parser.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.Network.Models.Challenges;

namespace DorveRo.Network.DtoExtensions.Strip
{
    public static class JourneySummaryDtoExtensions
    {
        private const string AvailableJourneysKey = "AvailableJourneys";
        private const string JourneyProgressKey = "JourneyProgress";
        private const string JourneysEnabledKey = "JourneysEnabled";
        private const string ActiveJourneyKey = "ActiveJourney";
        private const string ActiveChallengeKey = "ActiveChallenge";

        public static JourneySummary UpdateFromDictionary(this JourneySummary journeySummary, IDictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return journeySummary;
            }
            
            var availableJourneys = dictionary.ContainsKey(AvailableJourneysKey) ? dictionary.GetEnumerable(AvailableJourneysKey) : null;
            var journeyProgress = dictionary.ContainsKey(JourneyProgressKey) ? dictionary.GetEnumerable(JourneyProgressKey) : null;
            
            journeySummary = new JourneySummary
            {
                JourneysEnabled = dictionary.ContainsKey(JourneysEnabledKey) ? dictionary.GetBool(JourneysEnabledKey) : false,
                ActiveJourney = dictionary.ContainsKey(ActiveJourneyKey) ? dictionary.GetNullableString(ActiveJourneyKey) : null,
                AvailableJourneys = availableJourneys?.Select(entry =>
                    entry == null ? null : new JourneyUnlock().UpdateFromDictionary(entry as IDictionary<string, object>)).ToList(),
                JourneyProgress = journeyProgress?.Select(entry =>
                    entry == null ? null : new JourneyProgress().UpdateFromDictionary(entry as IDictionary<string, object>)).ToList(),
                ActiveChallenge = dictionary.ContainsKey(ActiveChallengeKey) ? new ChallengeProgress().UpdateFromDictionary(dictionary.GetObjectDictionary(ActiveChallengeKey)) : null
            };

            return journeySummary;
        }
    }
}
