/*
 * Fills a VIP status dialog from Controller.Status after the base dialog has started: the tier
 * title and colour, the days left, the MVP amounts needed to keep or raise the tier, and the tier
 * artwork. Start drives the whole flow. It reads the status, writes the text fields, then calls
 * PositionAndSizeMeterElements to place the maintain shield and stretch the fill bars along a
 * fixed local x range from -495 to 495. Tier artwork is picked by passing each object's child
 * renderers and a tier index to SetActiveChildFromArray. When no higher tier exists,
 * ShowMaxLevelStatus runs last and rescales what the meter step placed, so it depends on that
 * earlier layout.
 */
using System;
using System.Diagnostics;
using TMPro;
using UnityEngine;

namespace DorveRo.MyVegas.Mobile.Meta.VIPPlatform
{
    public class VIPStatusDialog : VIPInfoDialog
    {
        /// <summary>
        /// Left end of the meter in local x. Together with STATUS_BAR_TIER_UP_X the full bar is 990
        /// units wide, and both meter methods measure positions from here.
        /// </summary>
        private const int STATUS_BAR_LEFT = -495;
        private const int STATUS_BAR_LEFT_SHIELD = -520;   // Make sure important bit of shield isn't cut off
        private const int STATUS_BAR_MAINTAIN_X = 165;    // x value of the maintain star
        private const int STATUS_BAR_TIER_UP_X = 495;     // x value of the tier up star

        public TextMeshPro StatusText;
        public TextMeshPro TimeRemainingCount;
        public TextMeshPro TimeRemainingDescription;
        public TextMeshPro CurrentTierAmount;
        public TextMeshPro MaintainTierAmount;
        public TextMeshPro NextTierAmount;
        public GameObject InnerJewel;
        public GameObject TierNumber;
        public GameObject MeterContainer;
        public GameObject MaintainMeterIcon;
        public GameObject NextMeterIcon;
        public GameObject FillMeterMaintainMiddle;
        public GameObject FillMeterMaintainEndRight;
        public GameObject FillMeterMaintainEndLeft;

        /// <summary>
        /// Calls base.Start before reading Controller.Status. Nothing further happens if Status is
        /// null or a checked field is unassigned, so the dialog keeps its prefab text.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            bool pass = AreSubFieldsValid();

            if (Controller.Status != null && pass)
            {
                Trace.TraceInformation("Assign info from Status to appropriate places in the dialog");

                // Every lookup below works from this display tier, not the raw Status.Tier.
                // TIER_COLORS must hold an entry at displayTier + 1 for the next-tier text.
                int displayTier = GetDisplayTierForTier(Controller.Status.Tier);
                string tierColor = VIPInfoDialog.TIER_COLORS[displayTier];

                /******** Titles and Timers ********/
                FormatRichTextObject(StatusText, "TIER_NAME", GetTitleForTier(displayTier), "yellow", tierColor);
                // Exactly one day sets the singular description. Zero or fewer days hide both
                // count and description. More days set only the count and keep the description
                // text already on the object.
                int numDays = GetDaysRemaining(Controller.Status.EndTime);
                if (numDays == 1)
                {
                    TimeRemainingDescription.text = "Day remaining\nto enjoy benefits";
                    TimeRemainingCount.SetText(GetTimeRemainingDisplayAmount(Controller.Status.EndTime));
                }
                else if (numDays < 1)
                {
                    TimeRemainingCount.gameObject.SetActive(false);
                    TimeRemainingDescription.gameObject.SetActive(false);
                }
                else
                {
                    TimeRemainingCount.SetText(GetTimeRemainingDisplayAmount(Controller.Status.EndTime));
                }

                // Once CurrentAmount reaches RetainAmount, the maintain line shows a coloured
                // Achieved! instead of numbers. The two calls in the else branch fill different
                // placeholders of the same text object.
                if (Controller.Status.CurrentAmount >= Controller.Status.RetainAmount)
                {
                    MaintainTierAmount.text = "<color=" + tierColor + ">Achieved!</color>";
                }
                else
                {
                    FormatRichTextObject(MaintainTierAmount, "MVP_CURRENT", FormatDisplayNumbers(Controller.Status.CurrentAmount), "yellow", tierColor);
                    FormatRichTextObject(MaintainTierAmount, "MVP_MAINTAIN", FormatDisplayNumbers(Controller.Status.RetainAmount), null, null);
                }
                // The next-tier line always shows current against TierUpAmount in the next tier's
                // colour. ShowMaxLevelStatus may overwrite it later.
                FormatRichTextObject(NextTierAmount, "MVP_CURRENT", FormatDisplayNumbers(Controller.Status.CurrentAmount), "yellow", tierColor);
                FormatRichTextObject(NextTierAmount, "MVP_NEXT", FormatDisplayNumbers(Controller.Status.TierUpAmount), "red", VIPInfoDialog.TIER_COLORS[displayTier+1]);

                /********* Meter and Graphics **********/
                PositionAndSizeMeterElements();

                /********* Shields and Numbers *********/
                // Shield or other assets showing can't be child of this object, because sorting layer will make it appear above the text
                MeshRenderer[] originalInnerJewels = InnerJewel.transform.GetComponentsInChildren<MeshRenderer>(true);
                MeshRenderer[] originalTierNumbers = TierNumber.transform.GetComponentsInChildren<MeshRenderer>(true);
                // Jewel and number children are indexed with the tier one below the display tier.
                // The next-tier meter icon below uses displayTier itself.
                SetActiveChildFromArray<MeshRenderer>(originalInnerJewels, GetDisplayTierForTier(displayTier - 1));
                SetActiveChildFromArray<MeshRenderer>(originalTierNumbers, GetDisplayTierForTier(displayTier - 1));

                /******** Meter Icons ********/
                SpriteRenderer[] maintainIcons = MaintainMeterIcon.transform.GetComponentsInChildren<SpriteRenderer>(true);
                SpriteRenderer[] nextIcons = NextMeterIcon.transform.GetComponentsInChildren<SpriteRenderer>(true);
                SetActiveChildFromArray<SpriteRenderer>(maintainIcons, GetDisplayTierForTier(displayTier - 1));
                SetActiveChildFromArray<SpriteRenderer>(nextIcons, GetDisplayTierForTier(displayTier));

                /******** Special Handling ********/
                if (displayTier == GetDisplayTierForTier(displayTier + 1))
                {
                    // Reached only when mapping the next tier gives back the same display tier, so
                    // there is no higher tier to show. This must stay after the meter step,
                    // because it rescales the fill and moves the shield that step placed.
                    ShowMaxLevelStatus();
                }
            }
        }

        /// <summary>
        /// Checks the six text fields plus InnerJewel and TierNumber. The meter objects used later
        /// are not part of this check.
        /// </summary>
        private bool AreSubFieldsValid()
        {
            return
              StatusText != null && TimeRemainingCount != null && TimeRemainingDescription != null
              && CurrentTierAmount != null && MaintainTierAmount != null && NextTierAmount != null
              && InnerJewel != null && TierNumber != null;
        }

        /// <summary>
        /// Places the maintain shield at RetainAmount's share of the next tier's MVP count. It then
        /// sizes the maintain fill up to the shield and, when CurrentAmount passes RetainAmount,
        /// sizes the next-tier fill from the shield toward the right end. Scales are ratios against
        /// the prefab layout, where the maintain star sits at 165 and the tier-up star at 495.
        /// </summary>
        private void PositionAndSizeMeterElements()
        {
            int displayTier = GetDisplayTierForTier(Controller.Status.Tier);
            int numMPVsNextTier = GetMPVsForTier(displayTier + 1);

            /****** Maintain Star Position ******/
            decimal adjustedRetainAmount = Math.Max(Controller.Status.RetainAmount, 0);
            // Example: RetainAmount 500 against 1000 MVPs for the next tier gives 0.5.
            float retainAmountPercent = (float)adjustedRetainAmount / numMPVsNextTier;
            Trace.TraceInformation("--Retain Amount = " + adjustedRetainAmount + ", which is " + retainAmountPercent*100.0f + "%");

            Vector3 shieldPos = MaintainMeterIcon.transform.localPosition;
            float totalBarWidth = Mathf.Abs(STATUS_BAR_TIER_UP_X - STATUS_BAR_LEFT);
            float newShieldOffset = retainAmountPercent * totalBarWidth;
            // Half the bar width is 495, so this equals STATUS_BAR_LEFT plus the offset. With 0.5
            // the shield lands at x 0.
            float newShieldXPos = totalBarWidth * -0.5f + newShieldOffset;
            // With the shield at 0 this is 495 / 660 = 0.75, the factor applied to the maintain
            // fill's width. It is computed before the shield may be nudged left, so a zero retain
            // amount gives 0.
            float newShieldScale = ((float)(newShieldXPos - STATUS_BAR_LEFT) / Mathf.Abs(STATUS_BAR_MAINTAIN_X - STATUS_BAR_LEFT));   // How much of the new width is taken up by the old?
            Trace.TraceInformation("--New shield is at " + newShieldScale*100.0f + "% of old shield position.");
            // A retain amount of 0 would put the shield exactly on the left end, so it is moved to
            // STATUS_BAR_LEFT_SHIELD instead.
            if (newShieldXPos - STATUS_BAR_LEFT < float.Epsilon)
            {
                newShieldXPos = STATUS_BAR_LEFT_SHIELD;
            }
            MaintainMeterIcon.transform.localPosition = new Vector3(newShieldXPos, shieldPos.y, shieldPos.z);

            /****** Fill Meter ******/
            int displayTierForCurrentState = GetDisplayTierForTier(displayTier - 1);
            decimal adjustedCurrentAmount = Controller.Status.CurrentAmount;
            float percentToRetain = 0;
            // Stays 0 when retain is 0 to avoid dividing by zero. Otherwise it is capped at 1 so
            // the fill never passes the shield. Example: current 250 of 500 gives 0.5.
            if (adjustedRetainAmount > 0)
            {
                percentToRetain = Mathf.Min((float)adjustedCurrentAmount / (float)adjustedRetainAmount, 1);
            }
            Trace.TraceInformation("--Current percent to maintain is " + percentToRetain*100.0f + "%");
            // With the 0.75 shield factor, a 0.5 fill gives a middle scale of 0.375.
            FillMeterMaintainMiddle.transform.localScale = new Vector3(percentToRetain * newShieldScale, 1, 1);

            float fillCurrentAmountWidth = (newShieldXPos - STATUS_BAR_LEFT);
            // The right cap sits the same fraction of the way from the left end to the shield:
            // -495 + 0.5 * 495 = -247.5.
            float capXPos = STATUS_BAR_LEFT + (percentToRetain * fillCurrentAmountWidth);
            Vector3 capPos = FillMeterMaintainEndRight.transform.localPosition;
            FillMeterMaintainEndRight.transform.localPosition = new Vector3(capXPos, capPos.y, capPos.z);

            SpriteRenderer[] maintainMiddleSprites = FillMeterMaintainMiddle.transform.GetComponentsInChildren<SpriteRenderer>(true);
            SpriteRenderer[] endLeftSprites = FillMeterMaintainEndLeft.transform.GetComponentsInChildren<SpriteRenderer>(true);
            SpriteRenderer[] endRightSprites = FillMeterMaintainEndRight.transform.GetComponentsInChildren<SpriteRenderer>(true);
            // All three maintain pieces use the art one below the display tier, matching the
            // shields. The next-tier pieces use the index one above that.
            SetActiveChildFromArray<SpriteRenderer>(maintainMiddleSprites, displayTierForCurrentState);
            SetActiveChildFromArray<SpriteRenderer>(endLeftSprites, displayTierForCurrentState);
            SetActiveChildFromArray<SpriteRenderer>(endRightSprites, displayTierForCurrentState);
            // With less than one MVP on either side, the maintain fill is hidden entirely, after
            // its sprites were chosen.
            if (adjustedCurrentAmount < 1 || Controller.Status.RetainAmount < 1)
            {
                FillMeterMaintainMiddle.gameObject.SetActive(false);
                FillMeterMaintainEndLeft.gameObject.SetActive(false);
                FillMeterMaintainEndRight.gameObject.SetActive(false);
            }

            // The next-tier fill is only sized once CurrentAmount is strictly above RetainAmount.
            // Otherwise those objects stay as the prefab has them.
            if (adjustedCurrentAmount > Controller.Status.RetainAmount)
            {
                // The gap is floored at 1 so an equal or lower TierUpAmount cannot divide by zero.
                // Example: retain 500, tier-up 1000 and current 750 give 250 / 500 = 0.5.
                float pointsToTierUp = (float)Math.Max(Controller.Status.TierUpAmount - Controller.Status.RetainAmount, 1);
                float currentPointsForTierUp = (float)(adjustedCurrentAmount - Controller.Status.RetainAmount);
                float percentToTierUp = Mathf.Min(currentPointsForTierUp / pointsToTierUp, 1);
                Trace.TraceInformation("--Current percent to Tier Up is " + percentToTierUp * 100.0f + "%");

                // With the shield at 0 this is 495 / 330 = 1.5, so a 0.5 fill gets a middle scale
                // of 0.75, starting at the shield.
                float tierScale = (STATUS_BAR_TIER_UP_X - newShieldXPos) / Mathf.Abs(STATUS_BAR_TIER_UP_X - STATUS_BAR_MAINTAIN_X);  // ratio of new width to old width
                Trace.TraceInformation("--New Tier Up is " + tierScale*100.0f + "% of old bar width.");
                // These pieces are found by child name under MeterContainer. If the names don't
                // match, that piece is skipped without error.
                Transform tierUpMiddle = MeterContainer.transform.FindChild("FillMeterNextTierMiddle");
                if (tierUpMiddle != null)
                {
                    Vector3 tierUpPos = tierUpMiddle.transform.localPosition;
                    tierUpPos.x = newShieldXPos;
                    tierUpMiddle.localPosition = tierUpPos;
                    tierUpMiddle.localScale = new Vector3(percentToTierUp * tierScale, 1, 1);
                    SpriteRenderer[] middleSprites = tierUpMiddle.GetComponentsInChildren<SpriteRenderer>(true);
                    SetActiveChildFromArray<SpriteRenderer>(middleSprites, displayTierForCurrentState + 1);
                }
                Transform tierUpEndRight = MeterContainer.transform.FindChild("FillMeterNextTierEndRight");
                if (tierUpEndRight != null)
                {
                    float fillNextAmountWidth = (STATUS_BAR_TIER_UP_X - newShieldXPos);
                    // Same fraction of the span from shield to right end: 0 + 0.5 * 495 = 247.5.
                    float tierUpEndRightPos = newShieldXPos + percentToTierUp * fillNextAmountWidth;
                    Vector3 tierUpEndPos = tierUpEndRight.localPosition;
                    tierUpEndRight.localPosition = new Vector3(tierUpEndRightPos, tierUpEndPos.y, tierUpEndPos.z);
                    SpriteRenderer[] endSprites = tierUpEndRight.GetComponentsInChildren<SpriteRenderer>(true);
                    SetActiveChildFromArray<SpriteRenderer>(endSprites, displayTierForCurrentState + 1);
                }
            }
        }

        /// <summary>
        /// Switches the dialog to its top-tier look. The next-tier text becomes Max Status
        /// Achieved!, the maintain fill is stretched from the shield's share of the bar to the
        /// whole bar, and the right cap is moved along the full width. The shield then takes the
        /// next icon's place and that icon is hidden.
        /// </summary>
        private void ShowMaxLevelStatus()
        {
            Trace.TraceInformation("We are at max visible tier, so adjusting status!");

            int maxDisplayTier = GetDisplayTierForTier(Controller.Status.Tier);
            string tierColor = VIPInfoDialog.TIER_COLORS[maxDisplayTier];
            NextTierAmount.text = "<color=" + tierColor + ">Max Status Achieved!</color>";

            // Make meter fill the bar, because we have achieved status
            int totalBarWidth = (STATUS_BAR_TIER_UP_X - STATUS_BAR_LEFT);
            float maintainIconOffset = (MaintainMeterIcon.transform.localPosition.x - STATUS_BAR_LEFT);
            // Example: a shield at 0 is 495 from the left end, so the ratio is 990 / 495 = 2 and a
            // fill scale of 0.375 becomes 0.75.
            float shiftStarRatio = totalBarWidth / maintainIconOffset;
            Vector3 fillScale = (FillMeterMaintainMiddle.transform.localScale);
            float fillXScale = fillScale.x * shiftStarRatio;
            Trace.TraceInformation("-- Scale going from " + fillScale.x + " to " + fillXScale);
            fillScale.x = fillXScale;
            FillMeterMaintainMiddle.transform.localScale = fillScale;

            int maintainAmount = GetMPVsForTier(maxDisplayTier + 1);
            decimal adjustedRetainAmount = Math.Max(Controller.Status.RetainAmount, 0);
            decimal adjustedCurrentAmount = Controller.Status.CurrentAmount;
            // Current over retain, capped at 1 below. Current 250 of 500 puts the cap at -495 +
            // 0.5 * 990 = 0.
            float adjustedPercent = (float) ((float)adjustedCurrentAmount / (float)adjustedRetainAmount);
            float percentToRetain = Mathf.Min(adjustedPercent, 1.0f);
            float capXPos = STATUS_BAR_LEFT + (percentToRetain * totalBarWidth);
            Trace.TraceInformation("Full width is " + totalBarWidth + ", retain is " + percentToRetain*100.0f + "%, Cap at " + capXPos);
            Vector3 capPos = FillMeterMaintainEndRight.transform.localPosition;
            FillMeterMaintainEndRight.transform.localPosition = new Vector3(capXPos, capPos.y, capPos.z);

            MaintainMeterIcon.transform.localPosition = NextMeterIcon.transform.localPosition;
            NextMeterIcon.gameObject.SetActive(false);
        }
    }
}
