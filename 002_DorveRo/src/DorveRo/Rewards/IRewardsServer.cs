/*
 * Callback-based rewards API in which every call returns void and hands its result to a success
 * callback or signals a failure callback. It lists available rewards and property data, optionally
 * near a Vector2 location, fetches details and partner restrictions, and buys, lists and cancels
 * purchases.
 */
namespace DorveRo.Rewards
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public interface IRewardsServer
	{
		#region METHODS ////////////////////////////////////////////////////////

		void Rewards_GetDetailsForReward(int rewardId, Action<IAvailableRewardDetails> successCallback, Action failureCallback);
		void Rewards_GetAvailable(Vector2? location, Action<IList<IAvailableReward>> successCallback, Action failureCallback);
		void Rewards_GetRewardPartnerRestrictions(Action<IList<IRewardRestriction>> successCallback, Action failureCallback);

		/// <summary>
		/// Unlike the other calls, failure here passes an IRewardPurchaseErrorResponse and returns
		/// a bool back to the implementation.
		/// </summary>
		void Rewards_PurchaseReward(int rewardId, string firstName, string lastName, string email, Action<IPurchasedReward> successCallback, Func<IRewardPurchaseErrorResponse,bool> failureCallback);
		void Rewards_GetPurchasedRewards(Action< IList<IPurchasedReward> > successCallback, Action failureCallback);
		/// <summary>
		/// Success yields a decimal rather than a reward object.
		/// </summary>
		void Rewards_CancelReward(int transactionId, Action< decimal > successCallback, Action failureCallback);
		void Rewards_GetPropertyData(Vector2? location, Action < IList<IRewardPropertyData> > successCallback, Action failureCallback);

		#endregion METHODS /////////////////////////////////////////////////////
    }
}
