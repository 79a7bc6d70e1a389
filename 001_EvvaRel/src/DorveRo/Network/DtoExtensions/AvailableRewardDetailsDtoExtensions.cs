using System;
using System.Collections.Generic;

namespace DorveRo.Network.DtoExtensions
{

    using DorveRo.Network.Models;

    public static class AvailableRewardDetailsDtoExtensions
    {
        /// <summary>
        /// Returns true when the redemption end date comes before now plus DurationDays. For
        /// example, if the end date is 3 days away and DurationDays is 7, the end date is used.
        /// DateTime.Now is local time.
        /// </summary>
        public static bool ShouldUseRedemptionDeadline(this AvailableRewardDetails availableRewardDetails)
        {
            // If our reward end date is less than the normal reward expiration time, we will use this date to check the expiration
            if (availableRewardDetails.RedemptionEndDate < DateTime.Now.AddDays(availableRewardDetails.DurationDays))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// A PlayerLimit of zero or less means there is no limit.
        /// </summary>
        public static bool HasPlayerPurchaseLimitations(this AvailableRewardDetails availableRewardDetails)
        {
            return availableRewardDetails.PlayerLimit > 0;
        }

        public static string GetPlayerPurchaseLimitationsText(this AvailableRewardDetails availableRewardDetails)
        {
            // NOTE: This is used when we need to update the language in runtime.
            var substitutions = new Dictionary<string, string>();

            substitutions.Clear();
            substitutions.Add("{0}", availableRewardDetails.PlayerLimit.ToString());
            return Language.Get("DIALOG_REWARD_DETAILS_PLAYER_LIMIT", substitutions);
        }

        public static string GetRefundText(this AvailableRewardDetails availableRewardDetails)
        {
            if (availableRewardDetails.NonRefundable)
            {
                return Language.Get("DIALOG_REWARD_DETAILS_NON_REFUNDABLE");
            }

            return Language.Get("DIALOG_REWARD_DETAILS_REFUNDABLE");
        }

        /// <summary>
        /// The more-info section shows only when both the link URL and the label are non-null and
        /// non-empty.
        /// </summary>
        public static bool IsShowingMoreInfoSectionOfPurchaseDialog(this AvailableRewardDetails availableRewardDetails)
        {
            if (availableRewardDetails.LinkUrl == null || availableRewardDetails.LinkLabel == null)
            {
                return false;
            }
            // Since this is an API response model, this field might be null if the data does not exist.
            var urlShouldExist = availableRewardDetails.LinkUrl.Length > 0;
            var labelShouldExist = availableRewardDetails.LinkLabel.Length > 0;

            return urlShouldExist && labelShouldExist;
        }
    }
}
