/*
 * Fills the VIP maintain dialog from the controller's status. It sets the tier name and color in
 * the status text, the jewel and number for the tier, the days left, and the points needed for the
 * next tier. Nothing is filled when the status is missing or any required field is unset.
 */
using System.Diagnostics;
using TMPro;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.VIPPlatform
{
    public class VIPMaintainDialog : VIPInfoDialog
    {
        public TextMeshPro StatusText;
        public TextMeshPro TierUpText;
        public TextMeshPro EnjoyText;

        public GameObject InnerJewel;
        public GameObject TierNumber;

        protected override void Start()
        {
            base.Start();

            bool areValid = AreSubFieldsValid();
            if(Controller.Status != null && areValid)
            {
                Trace.TraceInformation("Assign info from Status to appropriate places in the dialog");
                int tier = GetDisplayTierForTier(Controller.Status.Tier);
                // The color and title use the display tier, while the jewel and number use tier -
                // 1 clamped at 0, so tiers 0 and 1 both show the first child.
                string color = TIER_COLORS[tier];
                FormatRichTextObject(StatusText, "TIER_NAME", GetTitleForTier(tier), "yellow", color);
                MeshRenderer[] jewelRenderers = InnerJewel.transform.GetComponentsInChildren<MeshRenderer>(true);
                MeshRenderer[] numberRenderers = TierNumber.transform.GetComponentsInChildren<MeshRenderer>(true);
                SetActiveChildFromArray(jewelRenderers, GetDisplayTierForTier(tier - 1));
                SetActiveChildFromArray(numberRenderers, GetDisplayTierForTier(tier - 1));
                string daysRemaining = GetTimeRemainingDisplayAmount(Controller.Status.EndTime);
                int days;
                // For "99+" the parse fails and days stays 0, so the text reads "99+ days".
                int.TryParse(daysRemaining, out days);
                if (days == 1)
                {
                    daysRemaining += " day";
                }
                else
                {
                    daysRemaining += " days";
                }
                FormatRichTextObject(TierUpText, "DAYS_REMAINING", daysRemaining);

                // SET ENJOY TEXT
                if(EnjoyText != null)
                {
                    FormatRichTextObject(EnjoyText, "TIER_NAME", GetTitleForTier(tier), "yellow", color);
                    FormatRichTextObject(EnjoyText, "DAYS_REMAINING", daysRemaining);
                }

                // At tier 7 the next tier clamps back to 7, the test fails and the tier-up text is
                // hidden. Below tier 7 the text gets the next tier's name and color and the points
                // still needed, floored at 0: 5000 - 3200 shows 1,800.
                int tierAheadUp = GetDisplayTierForTier(tier + 1);
                if (tier < tierAheadUp)
                {
                    color = TIER_COLORS[tierAheadUp];
                    FormatRichTextObject(TierUpText, "TIER_NAME", GetTitleForTier(tierAheadUp), "yellow", color);
                    decimal jumpUpRequired = Controller.Status.TierUpAmount - Controller.Status.CurrentAmount;
                    if(jumpUpRequired < 0)
                    {
                        jumpUpRequired = 0;
                    }
                    string formattedAmount = FormatDisplayNumbers(jumpUpRequired);
                    FormatRichTextObject(TierUpText, "TIER_UP_POINTS", formattedAmount);
                }
                else
                {
                    TierUpText.enabled = false;
                }
            }
        }

        /// <summary>
        /// EnjoyText is optional and is not checked here.
        /// </summary>
        protected bool AreSubFieldsValid()
        {
            return StatusText != null && TierUpText != null && InnerJewel != null && TierNumber != null;
        }
    }
}
