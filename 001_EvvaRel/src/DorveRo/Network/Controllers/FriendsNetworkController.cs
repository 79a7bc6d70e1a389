/*
 * Fetches lists of StripFriend records with GET requests, either from "strip" or filtered by
 * journey. Both transactions pass null and true as the extra Transaction arguments.
 */
using System.Collections.Generic;

namespace DorveRo.Network.Controllers
{

    using Models;

    public class FriendsNetworkController : ApiController
    {

        public FriendsNetworkController(string path) : base(path) { }

        public Transaction<List<StripFriend>> GetStripFriends()
        {
            var builder = RequestBuilder.Get(GetPath("strip"));
            return new Transaction<List<StripFriend>>(builder, null, true);
        }

        public Transaction<List<StripFriend>> GetStripFriendsByJourney(string journeyId)
        {
            // For journey "j1", the relative path is "StripByJourneyId?journeyId=j1".
            var builder = RequestBuilder.Get(GetPath($"StripByJourneyId?journeyId={journeyId}"));
            return new Transaction<List<StripFriend>>(builder, null, true);
        }
    }

}
