/*
 * Base class for the VIP dialogs. It wires the close, back and target buttons to a single
 * OnTargetPressed event carrying 0, 1 or 2, and runs an optional action once the dialog has
 * animated out. It also supplies helpers that subclasses use to fill TextMeshPro placeholders,
 * switch tier-indexed children and turn the VIP configuration into display values. Init must set
 * the controller before subclasses read it in Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using DorveRo.Network.Models;

namespace DorveRo.MyVegas.Mobile.Meta.VIPPlatform
{
    public class VIPInfoDialog : Dialog
    {
        public delegate void TargetButtonPressedCallback(int target);
        /// <summary>
        /// Receives 0 for the close button, 1 for the back button and 2 for the target button.
        /// </summary>
        public event TargetButtonPressedCallback OnTargetPressed;

        private Action _onAnimateOutCompleted;

        public ScalingButton CloseVIPButton;
        public ScalingButton BackButton;
        public ScalingButton TargetButton;

        protected IVIPController Controller;

        /// <summary>
        /// Rich-text color values indexed by display tier; subclasses swap them into color tags
        /// through FormatRichTextObject.
        /// </summary>
        protected static List<string> TIER_COLORS = new List<string>{
            "#ffffff", "#023cc1", "#7737f8", "#e290e7", "#52c501",
            "#1346ea", "#ff2089", "#be00ff", "#a32301", "#f2c269"
        };

        public virtual void Init(IVIPController controller)
        {
            Controller = controller;
        }

        /// <summary>
        /// Every button is optional. All three share OnButtonPress, which tells them apart by their
        /// GameObject.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // This is required for now as some dialogs (VIP Maintain), do not have a true Close (X) button.
            if (CloseVIPButton != null)
            {
                CloseVIPButton.ButtonPressedEvent += OnButtonPress;
            }
            if (BackButton != null)
            {
                BackButton.ButtonPressedEvent += OnButtonPress;
            }
            if(TargetButton != null)
            {
                TargetButton.ButtonPressedEvent += OnButtonPress;
            }
        }

        public override void OnCancel()
        {
            Trace.TraceWarning("CANCEL has been pressed");
        }
        public override void OnOk()
        {
            Trace.TraceWarning("OK has been pressed");
        }

        /// <summary>
        /// Mirrors the Awake subscriptions so the buttons stop calling into the destroyed dialog.
        /// </summary>
        protected override void OnDestroy()
        {
            if (CloseVIPButton != null)
            {
                CloseVIPButton.ButtonPressedEvent -= OnButtonPress;
            }
            if (BackButton != null)
            {
                BackButton.ButtonPressedEvent -= OnButtonPress;
            }
            if(TargetButton != null)
            {
                TargetButton.ButtonPressedEvent -= OnButtonPress;
            }
            base.OnDestroy();
        }

        public void CloseDialog()
        {
            Trace.TraceWarning("CLOSE has been pressed");
            base.OnClose(false);
        }

        /// <summary>
        /// Keeps only the first non-null action and ignores later calls. The action runs in
        /// OnAnimateOutComplete, after the base class has handled the animate-out.
        /// </summary>
        public void RegisterCloseAction(Action onAnimateOutComplete)
        {
            if(_onAnimateOutCompleted == null && onAnimateOutComplete != null)
            {
                _onAnimateOutCompleted = onAnimateOutComplete;
            }
        }

        public override void OnAnimateOutComplete()
        {
            base.OnAnimateOutComplete();
            if (_onAnimateOutCompleted != null)
            {
                _onAnimateOutCompleted();
            }
        }

        /// <summary>
        /// Checks the buttons in the order close, back, target; a press from any other button is
        /// only logged.
        /// </summary>
        private void OnButtonPress(BaseButton button)
        {
            if (CloseVIPButton != null && button.gameObject == CloseVIPButton.gameObject)
            {
                SendTargetPress(0);
            }
            else if(BackButton != null && button.gameObject == BackButton.gameObject)
            {
                SendTargetPress(1);
            }
            else if(TargetButton != null && button.gameObject == TargetButton.gameObject)
            {
                SendTargetPress(2);
            }
            else
            {
                Trace.TraceWarning("Invalid button pressed :: {0}", button.name);
            }
        }

        private void SendTargetPress(int target)
        {
            if(OnTargetPressed != null)
            {
                OnTargetPressed(target);
            }
        }

        /// <summary>
        /// Replaces every occurrence of textKey in the object's current text. When both color
        /// arguments are given, it also swaps the tag &lt;color=colorKey&gt; for
        /// &lt;color=colorValue&gt;. Because it edits the current text, a placeholder is filled
        /// only by the first call that sees it, and several calls on one object build on each
        /// other. A null text object is skipped.
        /// </summary>
        protected void FormatRichTextObject(TextMeshPro textObject, string textKey, string textValue, string colorKey = null, string colorValue = null)
        {
            if (textObject != null)
            {
                string inputString = textObject.text;
                inputString = inputString.Replace(textKey, textValue);
                if (colorKey != null && colorValue != null)
                {
                    string colorStart = "<color=" + colorKey + ">";
                    string colorEnd = "<color=" + colorValue + ">";

                    inputString = inputString.Replace(colorStart, colorEnd);
                }
                textObject.text = inputString;
                Trace.TraceInformation("Inner-5: My string is " + textObject.text);
            }
        }

        /// <summary>
        /// Same selection as the HUD button's helper but with no return value; an out-of-range
        /// index hides every child.
        /// </summary>
        protected void SetActiveChildFromArray<T>(T[] children, int activeIndex) where T : Component
        {
            for (int i = 0; i < children.Length; i++)
            {
                T component = children[i];
                if (i != activeIndex)
                {
                    component.gameObject.SetActive(false);
                }
                else
                {
                    component.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// TimeSpan.Days drops the partial day, so 1 day 23 hours gives 1 and a time already past
        /// gives 0 or less. dateTime is compared with UtcNow, so it is expected in UTC.
        /// </summary>
        protected int GetDaysRemaining(DateTime dateTime)
        {
            TimeSpan timeRemaining = dateTime - DateTime.UtcNow;
            return timeRemaining.Days;
        }

        /// <summary>
        /// Floors the count at 1 and caps the text at "99+": 0 days shows 1, and 150 days shows
        /// 99+.
        /// </summary>
        protected string GetTimeRemainingDisplayAmount(DateTime dateTime)
        {
            int daysRemaining = GetDaysRemaining(dateTime);
            daysRemaining = Math.Max(daysRemaining, 1);
            if (daysRemaining > 99)
            {
                return "99+";
            }
            return string.Format("{0}", daysRemaining);
        }

        /// <summary>
        /// N0 adds group separators and rounds away the decimals using the current culture, so
        /// 12345.6 gives 12,346 in an English culture.
        /// </summary>
        protected string FormatDisplayNumbers(decimal amount)
        {
            string convertedValue = string.Format("{0:N0}", amount);
            return convertedValue;
        }

        /// <summary>
        /// Returns the TierColor of the tier's bonus entry. It returns "None" when the controller,
        /// its tier configuration or the bonus list is missing, or when the index is out of range.
        /// </summary>
        protected string GetTitleForTier(int tier)
        {
            List<VIPTierBonus> bonuses = Controller != null && Controller.TierConfigurations != null ? Controller.TierConfigurations.TierBonuses : null;
            if(bonuses != null && tier >= 0 && tier < bonuses.Count)
            {
                return bonuses[tier].TierColor;
            }
            return "None";
        }

        /// <summary>
        /// Clamps to the range 0 to 7, so -1 gives 0 and 9 gives 7.
        /// </summary>
        protected int GetDisplayTierForTier(int tier)
        {
            tier = Math.Max(0, tier);
            tier = Math.Min(7, tier);
            return tier;
        }

        /// <summary>
        /// Tiers 1 and below need 0. Otherwise the amount comes from the entry before the tier:
        /// tier 3 reads the TierUpAmount at index 2, truncated to int. A tier at or past the entry
        /// count returns 999999, and a missing configuration or entry list leaves the result at 0.
        /// </summary>
        protected int GetMPVsForTier(int tierToCheck)
        {
            int mpvRequired = 0;
            if(tierToCheck > 1)
            {
                if (Controller.Configuration != null)
                {
                    List<VIPTier> vipLevels = Controller.Configuration.TierEntries;
                    if (vipLevels != null)
                    {
                        if (tierToCheck < vipLevels.Count)
                        {
                            VIPTier tier = vipLevels[tierToCheck - 1];
                            mpvRequired = (int)tier.TierUpAmount;
                        }
                        else
                        {
                            mpvRequired = 999999;
                        }
                    }
                }
            }else
            {
                mpvRequired = 0;
            }
            Trace.TraceInformation("MPVs for Tier " + tierToCheck + " is " + mpvRequired);
            return mpvRequired;
        }
    }
}
