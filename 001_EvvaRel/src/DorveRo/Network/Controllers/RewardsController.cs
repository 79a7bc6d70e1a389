/*
 * Builds the rewards transactions: listing available and purchased rewards, restrictions and
 * properties, fetching one reward's details, buying a reward and cancelling a purchase. The two
 * location-aware list calls append an optional lat/lon query. All methods except PurchaseReward
 * pass Slots.Bootstrap.Instance.StartUp as the second Transaction argument.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Purchases;
using DorveRo.Rewards;

namespace DorveRo.Network.Controllers
{
    public class RewardsController : ApiController
    {

        public RewardsController(string path) : base(path) { }

        /// <summary>
        /// Sends a DELETE on the "purchased" path, with the transaction id as a further segment.
        /// </summary>
        public Transaction<object> CancelRewardTransaction(int transactionId)
        {
            var builder = RequestBuilder.Delete(GetPath("purchased", transactionId));
            return new Transaction<object>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<List<AvailableReward>> GetAvailableRewards(Vector2? location)
        {
            var relativePath = "available";
            // With no location, the path stays "available" and no query is added.
            if (location != null)
            {
                // The coordinates are formatted with the invariant culture. For example, 36.1 and
                // -115.2 give "?lat=36.1&lon=-115.2".
                relativePath += $"?lat={location.Value.x.ToString(CultureInfo.InvariantCulture)}&lon={location.Value.y.ToString(CultureInfo.InvariantCulture)}";
            }

            var builder = RequestBuilder.Get(GetPath(relativePath));
            return new Transaction<List<AvailableReward>>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<AvailableRewardDetails> GetAvailableRewardDetails(int rewardId)
        {
            var builder = RequestBuilder.Get(GetPath("available", rewardId));
            return new Transaction<AvailableRewardDetails>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<List<PurchasedReward>> GetPurchasedRewards()
        {
            var builder = RequestBuilder.Get(GetPath("purchased"));
            return new Transaction<List<PurchasedReward>>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        public Transaction<List<RewardRestriction>> GetRestrictions()
        {
            var builder = RequestBuilder.Get(GetPath("restrictions"));
            return new Transaction<List<RewardRestriction>>(builder, Slots.Bootstrap.Instance.StartUp);
        }

        /// <summary>
        /// Sends the reward id and contact details in a RewardPurchaseRequest body, POSTed to
        /// "purchase"; the response is the PurchasedReward.
        /// </summary>
        public Transaction<PurchasedReward> PurchaseReward(int rewardId, string firstName, string lastName, string email)
        {
            var body = new RewardPurchaseRequest()
            {
                RewardId = rewardId,
                Email = email,
                FirstName = firstName,
                LastName = lastName,
            };

            var builder = RequestBuilder.Post(GetPath("purchase"), body);
            return new Transaction<PurchasedReward>(builder);
        }
        /// <summary>
        /// Formats the query the same way as GetAvailableRewards, with x as latitude and y as
        /// longitude.
        /// </summary>
        public Transaction<List<RewardPropertyData>> GetRewardsProperties(Vector2? location)
        {
            var relativePath = "properties";
            if (location != null)
            {
                relativePath += $"?lat={location.Value.x.ToString(CultureInfo.InvariantCulture)}&lon={location.Value.y.ToString(CultureInfo.InvariantCulture)}";
            }
            var builder = RequestBuilder.Get(GetPath(relativePath));
            return new Transaction<List<RewardPropertyData>>(builder, Slots.Bootstrap.Instance.StartUp);
        }
    }
}
