/*
 * Builds the requests for the rewards API: available and purchased rewards, reward details,
 * restrictions, purchasing, and cancelling a purchase. Each method builds a path relative to the
 * controller's base path, creates a RequestBuilder for the matching HTTP verb, and wraps it in a
 * Transaction typed with the response model. Both location-aware calls share the same optional
 * lat/lon query format.
 */
using DorveRo.Network.Models;
using DorveRo.Network.Models.Purchases;
using DorveRo.Rewards;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DorveRo.Network.Controllers
{
    public class RewardsController : ApiController
    {
        public RewardsController(string path) : base(path)
        {
        }

        /// <summary>
        /// Sends a DELETE to the purchased segment with the transaction id appended, so the
        /// cancellation targets one purchased record; the response is typed only as object.
        /// </summary>
        public Transaction<object> CancelRewardTransaction(int transactionId)
        {
            RequestBuilder request = RequestBuilder.Delete(GetPath("purchased", transactionId));

            return new Transaction<object>(request, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
        }

        public Transaction<List<AvailableReward>> GetAvailableRewards(Vector2? location)
        {
            // Location is optional: with no value the path is just "available" with no query
            // parameters; with one, x is sent as lat and y as lon. InvariantCulture keeps a dot as
            // the decimal separator, so (52.5, 13.25) becomes available?lat=52.5&lon=13.25 even on
            // comma-decimal locales.
            string urlQuery = "available";
            if (location.HasValue)
                urlQuery += string.Format(CultureInfo.InvariantCulture, "?lat={0}&lon={1}", location.Value.x, location.Value.y);

            RequestBuilder request = RequestBuilder.Get(GetPath(urlQuery));
            return new Transaction<List<AvailableReward>>(request, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
        }

        public Transaction<AvailableRewardDetails> GetAvailableRewardDetails(int rewardId)
        {
            // Uses the same "available" segment as the list call, with the reward id passed as an
            // extra path argument.
            RequestBuilder request = RequestBuilder.Get(GetPath("available", rewardId));

            return new Transaction<AvailableRewardDetails>(request, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
        }

        public Transaction<List<PurchasedReward>> GetPurchasedRewards()
        {
            RequestBuilder request = RequestBuilder.Get(GetPath("purchased"));
            return new Transaction<List<PurchasedReward>>(request, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
        }

        public Transaction<List<RewardRestriction>> GetRestrictions()
        {
            RequestBuilder request = RequestBuilder.Get(GetPath("restrictions"));
            return new Transaction<List<RewardRestriction>>(request, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
        }

        public Transaction<PurchasedReward> PurchaseReward(int rewardId, string firstName, string lastName, string email)
        {
            // The buyer's name and email travel in the POST body rather than in the URL.
            RewardPurchaseRequest body = new RewardPurchaseRequest
            {
                RewardId = rewardId,
                Email = email,
                FirstName = firstName,
                LastName = lastName
            };

            RequestBuilder request = RequestBuilder.Post(GetPath("purchase"), body);
            // Unlike the other calls in this controller, null is passed here in place of the
            // network manager's StartUp value.
            return new Transaction<PurchasedReward>(request, null);
        }

        public Transaction<List<RewardPropertyData>> GetRewardsProperties(Vector2? location)
        {
            // Same optional lat/lon query as GetAvailableRewards, appended to the properties
            // segment.
            string url = "properties";
            if (location.HasValue)
                url += string.Format(CultureInfo.InvariantCulture, "?lat={0}&lon={1}", location.Value.x, location.Value.y);

            RequestBuilder request = RequestBuilder.Get(GetPath(url));
            return new Transaction<List<RewardPropertyData>>(request, Singleton<INetworkManager, NetworkManager>.Instance.StartUp);
        }
    }
}
