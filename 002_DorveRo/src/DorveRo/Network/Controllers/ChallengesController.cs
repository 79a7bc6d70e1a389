/*
 * Builds the challenge and journey HTTP requests. Each method makes a RequestBuilder for a
 * sub-path of the controller's base path and wraps it in a Transaction typed to the expected
 * response model, always with a trailing slash.
 */
using System;
using DorveRo.Network.Models.Challenges;

namespace DorveRo.Network.Controllers
{
    public class ChallengesController : ApiController
    {
        public ChallengesController(string path) : base(path)
        {
        }

        public DorveRo.Network.Transaction<JourneyStateResponse> GetStrip()
        {
            var builder = RequestBuilder.Get(GetPath("strip"));
            return new DorveRo.Network.Transaction<JourneyStateResponse>(builder, useTrailingSlash: true);
        }
        
        public DorveRo.Network.Transaction<JourneyStateResponse> GetJourney(string currentJourney)
        {
            // The journey name is inserted into the query string unchanged, e.g. "Journey_Merfolk"
            // gives journey?journey=Journey_Merfolk.
            var builder = RequestBuilder.Get(GetPath(String.Format("journey?journey={0}",currentJourney)));
            return new DorveRo.Network.Transaction<JourneyStateResponse>(builder, useTrailingSlash: true);
        }

        public DorveRo.Network.Transaction<JourneySummary> GetJourneyInfo()
        {
            var builder = RequestBuilder.Get(GetPath("JourneySummary"));
            return new DorveRo.Network.Transaction<JourneySummary>(builder, useTrailingSlash: true);
        }
        
        public DorveRo.Network.Transaction<ChallengeProgress> GetChallenge(int challenge)
        {
            var builder = RequestBuilder.Get(GetPath("Challenge",challenge));
            return new DorveRo.Network.Transaction<ChallengeProgress>(builder, useTrailingSlash: true);
        }

        public DorveRo.Network.Transaction<JourneyAndChallengeProgress> ActivateChallenge(int newChallengeId, string currentJourney)
        {
            // A null journey becomes -1, which matches no JourneyId member. Otherwise the text
            // must name a member exactly, because this Enum.Parse overload is case-sensitive and
            // throws ArgumentException for unknown names.
            JourneyId journeyId = currentJourney == null ? (JourneyId)(-1) : (JourneyId)Enum.Parse(typeof(JourneyId), currentJourney);
            ActiveJourneyAndChallengeUpdateModel activeUpdate = new ActiveJourneyAndChallengeUpdateModel()
            {
                NewChallengeId = newChallengeId,
                NewJourneyId = journeyId,
            };
            // The update model is sent as the body of the POST.
            RequestBuilder builder = RequestBuilder.Post(GetPath("activeJourney"), activeUpdate);
            return new Transaction<JourneyAndChallengeProgress>(builder, useTrailingSlash: true);
        }
    }
}
