/*
 * Works out the corner banner for an AvailableReward from its stock, its type and its Featured
 * flag. IsSoldOut, IsLowStock and IsMLifeReward classify the reward. GetBannerColor and
 * GetBannerText test these in the same order (sold out, low stock, MLife, then featured), so a
 * banner's color and text always come from the same case. IsShowingBanner is true exactly when one
 * of those cases holds; callers should check it first, because both getters log an error and
 * return a fallback when no case holds.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using DorveRo.Network.Models;

namespace DorveRo.MyVegas.Mobile.Network.DtoExtensions
{
    public static class AvailableRewardsDtoExtensions
    {
        /// <summary>
        /// The first match wins, so a reward that is both low stock and featured gets the low-stock
        /// color. Sold out and low stock share one dark red, so only the text tells them apart.
        /// </summary>
        public static Color GetBannerColor(this AvailableReward availableReward)
        {
            // There are cases where multiple flags will be true (i.e., Sold Out and Featured).
            // Give higher priority to more permanent flags.
            // With the latest iteration, we are giving the sold out precedence

            if (availableReward.IsSoldOut())
            {
                return ColorUtils.ColorFromIntRgb(132, 3, 3);
            }
            if (availableReward.IsLowStock())
            {
                return ColorUtils.ColorFromIntRgb(132, 3, 3);
            }
            if (availableReward.IsMLifeReward())
            {
                return ColorUtils.ColorFromIntRgb(133, 20, 255);
            }

            // IMPORTANT: This 'featured' check always *MUST* be last if its behavior is to have a default banner color
            if (availableReward.Featured)
            {
                return ColorUtils.ColorFromIntRgb(0, 154, 227);
            }
            // Reached only when IsShowingBanner would return false, so the white color is a
            // fallback for a banner that should not be drawn.
            Trace.TraceError("AvailableReward::GetBannerColor() - Getting banner color even though banner will NOT show, should check with IsShowingBanner()!");
            
            return ColorUtils.ColorFromIntRgb(255, 255, 255);
        }
        
        // Just useful for logging purposes
        public static string ToString(this AvailableReward availableReward)
        {
            string[] values =
            {
                $"{availableReward.Id}",
                $"{availableReward.TypeId}",
                $"{availableReward.PropertyId}",
                availableReward.Name,
                availableReward.PartnerName,
                availableReward.PropertyName,
                availableReward.ImageThumbUrl,
                $"{availableReward.Value}",
                $"{availableReward.Featured}",
                $"{availableReward.QuantityRemaining}",
                $"{availableReward.IsQuantityLimitedByDailyLimit}",
            };

            // Each value goes on its own line, indented three spaces, inside brackets. A null
            // field prints as just the three spaces, because interpolating null gives an empty
            // string.
            return
                "\nReward\n" +
                "[\n" +
                $"{string.Join("\n", values.Select(value => $"   {value}").ToArray())}\n" +
                "]\n";
        }


        /// <summary>
        /// Low stock means 1 to 10 remaining, inclusive, so it never overlaps IsSoldOut. For
        /// example, 10 counts as low stock and 11 does not; a null quantity is excluded.
        /// </summary>
        public static bool IsLowStock(this AvailableReward availableReward)
        {
            return
                availableReward.QuantityRemaining != null &&
                availableReward.QuantityRemaining <= 10 &&
                availableReward.QuantityRemaining > 0;
        }
        public static bool IsMLifeReward(this AvailableReward availableReward)
        {
            return availableReward.TypeId == 7; // mlife type id from webservice documentation
        }
        public static bool IsSoldOut(this AvailableReward availableReward)
        {
            // Only an explicit 0 counts; a null quantity is never sold out or low stock.
            return availableReward.QuantityRemaining != null && 0 == availableReward.QuantityRemaining;
        }
        /// <summary>
        /// Uses the same 1 to 10 range as IsLowStock and returns an empty string outside it. With 3
        /// remaining and a daily limit, "{0}" in REWARDS_REMAINING_QUANTITY_TODAY becomes 3.
        /// </summary>
        public static string GetQuantityRemainingText(this AvailableReward availableReward)
        {
            string remainingText = string.Empty;
            if (availableReward.QuantityRemaining != null && availableReward.QuantityRemaining <= 10 && availableReward.QuantityRemaining > 0)
            {
                var substitutions = new Dictionary<string, string>();
                substitutions.Add("{0}", availableReward.QuantityRemaining.ToString());
                if (availableReward.IsQuantityLimitedByDailyLimit)
                {
                    remainingText = Language.Get("REWARDS_REMAINING_QUANTITY_TODAY", substitutions);
                }
                else
                {
                    remainingText = Language.Get("REWARDS_REMAINING_QUANTITY", substitutions);
                }
            }
            return remainingText;
        }

        /// <summary>
        /// Mirrors the cases in the two getters; keep all three in step when adding a case.
        /// </summary>
        public static bool IsShowingBanner(this AvailableReward availableReward)
        {
            return availableReward.IsSoldOut() || availableReward.IsLowStock() || availableReward.IsMLifeReward() || availableReward.Featured;
        }
        public static string GetBannerText(this AvailableReward availableReward)
        {
            if (availableReward.IsSoldOut())
            {
                return Language.Get("REWARD_CORNER_BANNER_SOLD_OUT");
            }
            if (availableReward.IsLowStock())
            {
                // This text is never empty here, because IsLowStock has already confirmed the 1 to
                // 10 range.
                return availableReward.GetQuantityRemainingText();
            }
            if (availableReward.IsMLifeReward())
            {
                return Language.Get("REWARD_CORNER_BANNER_MLIFE");
            }

            // IMPORTANT: This 'featured' check always *MUST* be last if its behavior is to have a default banner text
            if (availableReward.Featured)
            {
                return Language.Get("REWARD_CORNER_BANNER_FEATURED");
            }
            UnityEngine.Debug.LogError("AvailableReward::GetBannerColor() - Getting banner color even though banner will NOT show, should check with IsShowingBanner()!");

            return string.Empty; // AKA, don't show banner at all
        }
    }
}
