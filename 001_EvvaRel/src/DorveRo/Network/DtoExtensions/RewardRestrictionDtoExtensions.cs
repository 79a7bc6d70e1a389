/*
 * Turns a RewardRestriction's partner slot counts into localized limit and warning texts, and
 * decides whether a reward slot is still free.
 */
using DorveRo.Network.Models;
using System.Collections.Generic;
using UnityEngine;

namespace DorveRo.Network.DtoExtensions
{
    public static class RewardRestrictionDtoExtensions
    {

        public static string GetPartnerPurchaseLimitationText(this RewardRestriction rewardRestriction)
        {
            // No text is produced when SlotTotalCount is zero or negative. This includes the -1
            // that IsRewardSlotAvaliable treats as unlimited.
            if (rewardRestriction.SlotTotalCount <= 0) return string.Empty;
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            replacements.Clear();
            // The keys are the placeholder tokens handed to Language.Get, paired with slot total,
            // partner name and cooldown days.
            replacements.Add("{0}", rewardRestriction.SlotTotalCount.ToString());
            replacements.Add("{1}", rewardRestriction.PartnerName);
            replacements.Add("{2}", rewardRestriction.CooldownDurationDays.ToString());
            return Language.Get("DIALOG_REWARD_DETAILS_PARTNER_LIMIT", replacements);
        }

        public static string GetPartnerRestrictionWarningText(this RewardRestriction rewardRestriction)
        {
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            replacements.Clear();
            replacements.Add("{0}", rewardRestriction.PartnerName);
            replacements.Add("{1}", rewardRestriction.CooldownDurationDays.ToString());
            return Language.Get("DIALOG_REWARD_RESTRICTION", replacements);
        }

        public static bool IsRewardSlotAvaliable(this RewardRestriction rewardRestriction)
        {
            if (rewardRestriction.SlotTotalCount == -1)
                return true;
            // Free slots are total minus cooling-down minus occupied. For example, 3, 1, 1 leaves
            // 1 and returns true, while 3, 2, 1 leaves 0 and returns false.
            return (rewardRestriction.SlotTotalCount - rewardRestriction.SlotCooldownCount - rewardRestriction.SlotOccupiedCount > 0);
        }
    }
}
